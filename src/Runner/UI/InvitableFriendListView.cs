/*
 * Shows up to ten shuffled Facebook friends in an NGUI grid, each row carrying either an invite
 * button or a score, and records sent invites in a local database table keyed by full name. Init
 * reloads the stored invites and builds rows only when the user is logged in and the friend list
 * is loaded; the Facebook-update and friend-score events rebuild the grid through Dispose followed
 * by Init. An invite click stores the row in a static field, and the invite-success event then
 * inserts or updates that friend's row with the current time. Rows whose avatar is missing start a
 * coroutine that polls every two seconds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Sources.Managers.Models;
using UnityEngine;

namespace Runner.UI
{
    public class InvitableFriendListView : MonoBehaviour
    {
        public UIGrid uiGrid;

        public UISprite spriteWindow;

        /// <summary>
        /// Friend list View;
        /// </summary>
        [HideInInspector]
        public List<FriendItem> friendList;

        /// <summary>
        /// Set by an invite click and cleared by FaceBookSuccessSendInvite; null means no invite is
        /// pending, so a success event with none pending is ignored. Being static, it is shared by
        /// every instance.
        /// </summary>
        private static FriendItem _lastInviteFriend;

        /// <summary>
        /// Assigned by the caller before Init. It is the caller's own list object, so the in-place
        /// shuffle in LoadLeaderboard and the Clear in Dispose change it for the caller too.
        /// </summary>
        public List<Social.CalvevelFacebook.UserInfo> AllowForInviteFriends;

        private GameObject facebookLoginView;

        /// <summary>
        /// Its login and loading widgets are swapped by OnLoginFail and OnFaceboockLoginClick.
        /// </summary>
        private FacebookLoginController loginController;

        /// <summary>
        /// The invites recorded in the database, read again in Init.
        /// </summary>
        List<InvitableFriendsList> InviteFriendsBefore;
        /// <summary>
        /// Each subscription here is matched by a removal in OnDisable, so a disabled list does not
        /// rebuild or record invites.
        /// </summary>
        void OnEnable()
        {
            SocialNetworkingManager.OnFacebookUpdating += OnFacebookUpdate;
            UpdateManager.OnFriendScoreUpdate += OnFacebookUpdate;
            SocialNetworkingManager.OnFaceBookSuccessSendInvite += FaceBookSuccessSendInvite;
            uiGrid.Reposition();

        }
        void OnDisable()
        {
            SocialNetworkingManager.OnFacebookUpdating -= OnFacebookUpdate;
            UpdateManager.OnFriendScoreUpdate -= OnFacebookUpdate;
            SocialNetworkingManager.OnFaceBookSuccessSendInvite -= FaceBookSuccessSendInvite;
        }

        /// <summary>
        /// Dispose runs first, while friendList and AllowForInviteFriends are still set, and only
        /// then are both references dropped.
        /// </summary>
        void OnDestroy()
        {
            Dispose();
            UpdateManager.OnFriendScoreUpdate -= OnFacebookUpdate;
            friendList = null;
            AllowForInviteFriends = null;
        }

        /// <summary>
        /// The whole table is read again on every call, so the lookup in FaceBookSuccessSendInvite
        /// sees the rows stored at the last rebuild.
        /// </summary>
        public void Init()
        {
            InviteFriendsBefore = DbHelper.Connection.Table<InvitableFriendsList>().ToList();
            if (SocialNetworkingManager.isLogged && SocialNetworkingManager.isFriendListLoaded)
            {
                LoadLeaderboard();
            }

        }

        /// <summary>
        /// With no stored invites, the friend is inserted directly. Otherwise the key is looked up:
        /// a miss inserts a row and a hit overwrites Value with the current time. Value uses
        /// DateTime.ToString in the current culture, while LastIviteDate is saved in the fixed
        /// "dd/MM/yyyy HH:mm:ss" format.
        /// </summary>
        private void FaceBookSuccessSendInvite()
        {
            if(_lastInviteFriend == null)
                return;
            InvitableFriendsList newInvite;
            if (InviteFriendsBefore.Count == 0)
            {



                newInvite = new InvitableFriendsList
                {
                    Key = GetHash(_lastInviteFriend.userInfo),
                    Value = System.DateTime.Now.ToString()
                };


                DbHelper.Connection.Insert(newInvite);


            }
            else
            {
                string hash = GetHash(_lastInviteFriend.userInfo);
                var item = InviteFriendsBefore.FirstOrDefault(x => x.Key == hash);

                if (item == null)
                {
                    var newRow = new InvitableFriendsList
                    {
                        Key = hash,
                        Value = System.DateTime.Now.ToString()
                    };
                    DbHelper.Connection.Insert(newRow);
                }
                else
                {
                    item.Value = System.DateTime.Now.ToString();

                    DbHelper.Connection.Update(item);
                }
            }
            DbHelper.SaveNow("LastIviteDate", String.Format("{0:dd/MM/yyyy HH:mm:ss}", DateTime.Now), DbHelper.Tables.PlayerSettings);

            // Clearing the pending friend keeps a second success event from writing the same
            // friend again.
            _lastInviteFriend = null;
        }

        private void OnFacebookUpdate()
        {
            Dispose();
            Init();
        }

        /// <summary>
        /// Shows the login button again. The handler is added only when onClick is null, so
        /// repeated failures do not stack handlers.
        /// </summary>
        private void OnLoginFail()
        {
            loginController.loginWidjet.SetActive(true);
            loginController.loadingWidjet.SetActive(false);
            if (UIEventListener.Get(loginController.btnLogin.gameObject).onClick == null)
            {
                UIEventListener.Get(loginController.btnLogin.gameObject).onClick += OnFaceboockLoginClick;
            }

        }
        private void OnFaceboockLoginClick(GameObject sender)
        {
            Music.SoundsManager.PlaySoundButtonClick();
            Stats.Statistics.CustomEvent(Stats.Events.TryLogin);
            // The handler removes itself so that taps during the login attempt do not call Login
            // again; OnLoginFail adds it back.
            UIEventListener.Get(loginController.btnLogin.gameObject).onClick -= OnFaceboockLoginClick;
            loginController.loginWidjet.SetActive(false);
            loginController.loadingWidjet.SetActive(true);
            SocialNetworkingManager.Login();
        }

        /// <summary>
        /// True when more than 25 whole days have passed. For example, 26 days and 3 hours gives
        /// Days 26 and returns true, while 25 days and 23 hours gives 25 and returns false.
        /// DateTime.Parse uses the current culture and throws FormatException on text it cannot
        /// read.
        /// </summary>
        bool TimeDifference(string lastTime)
        {
            DateTime date1 = DateTime.Parse(lastTime);
            if ((DateTime.Now - date1).Days > 25)
            {
                return true;
            }
            return false;
        }



        string GetHash(Social.CalvevelFacebook.UserInfo uinfo)
        {
            // The full name, the same on every start (a string's GetHashCode is not); two friends
            // with the same full name share a key.
            return (uinfo.UserName + uinfo.UserLastName);
        }

        /// <summary>
        /// Shuffles the whole list in place, then looks only at the first min(10, Count) entries.
        /// Entries that are not ready are skipped but still use a slot: with 15 friends and 3 of
        /// the first ten not ready, 7 rows are built.
        /// </summary>
        public void LoadLeaderboard()
        {
            bool somethingNotReady = false;
            var currentPlace = 0;

            HelpScripts.Shuffle(AllowForInviteFriends);

            int max = AllowForInviteFriends.Count > 10 ? 10 : AllowForInviteFriends.Count;
            for (int i = 0; i < max; i++)
            {
                if (AllowForInviteFriends[i].InfoState != Social.CalvevelFacebook.UserInfo.UserInfoState.IS_READY)
                {
                    continue;
                }

                GameObject newFriendItem =
                    NGUITools.AddChild(
                        uiGrid.gameObject,
                        GUIManager.sharedInstance.friendScrollItemPrefab);

                FriendItem friendItem = newFriendItem.GetComponent<FriendItem>();

              
                    // A score of -1 marks a friend who can be invited: the row gets an invite
                    // button wired to OnInvitableFriendClick instead of a score.
                    if (AllowForInviteFriends[i].GetUserScore() == -1)
                    {
                            friendItem.SetInvitable(this);
                            UIEventListener.Get(friendItem.btnInvite.gameObject).onClick += OnInvitableFriendClick;
                    }
                    else
                    {
                        friendItem.scoreLabel.text = AllowForInviteFriends[i].GetUserScore().ToString();
                    }

                    // currentPlace counts only the rows built, so the numbers run 1..7 in the
                    // example above, while the striping from SetFilled follows the source index i.
                    friendItem.SetNumber(++currentPlace);
                    friendItem.SetFilled(i % 2 == 0 ? false : true);

                    // First name, a space, then the last-name initial and a dot: "Sam" and "Roe"
                    // become "Sam R."; an empty last name leaves "Sam " with a trailing space.
                    friendItem.SetName(AllowForInviteFriends[i].UserName + " " + (AllowForInviteFriends[i].UserLastName.Length>0 ? AllowForInviteFriends[i].UserLastName.Substring(0, 1) + "." : String.Empty));
                    friendItem.id = AllowForInviteFriends[i].UserID;

                    if (AllowForInviteFriends[i].ImageState == Social.CalvevelFacebook.UserInfo.UserInfoState.IS_READY
                        && AllowForInviteFriends[i].avatarTexture != null)
                    {
                        friendItem.avatar.mainTexture = AllowForInviteFriends[i].avatarTexture;
                    }
                    else
                    {
                        // A missing texture is marked IS_ERROR and flagged, so that
                        // UpdateUnloadedImage is requested and the polling coroutine starts after
                        // the loop.
                        AllowForInviteFriends[i].ImageState = Social.CalvevelFacebook.UserInfo.UserInfoState.IS_ERROR;
                        somethingNotReady = true;

                    }
                    friendItem.userInfo = AllowForInviteFriends[i];

                    friendList.Add(friendItem);
                
            }
            if (somethingNotReady)
            {
                SocialNetworkingManager.UpdateUnloadedImage();
                // Started by name; both Dispose and the coroutine itself stop it with
                // StopAllCoroutines.
                StartCoroutine("UpdateProfileImageCorutinue");
            }

            uiGrid.Reposition();
        }

        /// <summary>
        /// Every two seconds, copies the texture into each row whose info is IS_READY. Once no row
        /// is left waiting, it stops itself. A row that never reaches IS_READY keeps it polling
        /// until Dispose.
        /// </summary>
        IEnumerator UpdateProfileImageCorutinue()
        {
            while (true)
            {
                yield return new WaitForSeconds(2.0f);

                bool isAnyImageEmpty = false;
                for (int i = 0, imax = friendList.Count; i < imax; i++)
                {
                    if (friendList[i].userInfo.ImageState == Social.CalvevelFacebook.UserInfo.UserInfoState.IS_READY)
                    {
                        friendList[i].avatar.mainTexture = friendList[i].userInfo.avatarTexture;
                    }
                    else
                    {
                        isAnyImageEmpty = true;
                    }
                }

                if (!isAnyImageEmpty)
                {
                    StopAllCoroutines();
                }

            }
        }

        void OnInvitableFriendClick(GameObject sender)
        {
            // The invite button must be a direct child of the row object carrying FriendItem. The
            // row is recorded as pending before the invite is sent, so the success event can find
            // it.
            var item = sender.transform.parent.GetComponent<FriendItem>();
            _lastInviteFriend = item;
            SocialNetworkingManager.SendInvitationToFriend(item.id, item, null);
        }

        public void RemoveInvitableFriend(FriendItem item)
        {
            UIEventListener.Get(item.btnInvite.gameObject).onClick -= OnInvitableFriendClick;
            friendList.Remove(item);
            NGUITools.Destroy(item.gameObject);
            uiGrid.Reposition();
        }

        /// <summary>
        /// Coroutines stop first, so the poller cannot touch rows that are being destroyed. Invite
        /// handlers are then removed before the lists are cleared and the grid's children
        /// destroyed.
        /// </summary>
        public void Dispose()
        {
            StopAllCoroutines();
            SocialNetworkingManager.OnFacebookFriendListLoaded -= LoadLeaderboard;
            DestroyFacebookComponents();
            foreach (var element in friendList)
            {
                if (element.isInvitable)
                {
                    UIEventListener.Get(element.btnInvite.gameObject).onClick -= OnInvitableFriendClick;
                }
            }
            if (friendList != null && friendList.Count > 0)
            {
                friendList.Clear();
            }
            if (AllowForInviteFriends != null && AllowForInviteFriends.Count > 0)
            {
                AllowForInviteFriends.Clear();
            }
            
            // Always takes child 0. The loop ends only because NGUITools.Destroy detaches the
            // child at once; Object.Destroy alone takes effect at the end of the frame, so
            // childCount would not drop.
            while (uiGrid.transform.childCount > 0)
            {
                NGUITools.Destroy(uiGrid.transform.GetChild(0).gameObject);
            };
            uiGrid.Reposition();
        }

        /// <summary>
        /// Acts only while a login view exists: it removes that view's two event handlers, destroys
        /// it and drops the reference.
        /// </summary>
        private void DestroyFacebookComponents()
        {
            if (facebookLoginView != null)
            {
                SocialNetworkingManager.OnFacebookFriendListLoaded -= DestroyFacebookComponents;
                SocialNetworkingManager.OnFacebookLoginFail -= OnLoginFail;
                NGUITools.Destroy(facebookLoginView);
                facebookLoginView = null;
            }
        }
    }
}
