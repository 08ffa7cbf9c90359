using System;
using UnityEngine;
using System.Collections;
using Runner.Social.CalvevelFacebook;
using System.Collections.Generic;
using System.Linq;
using Runner.Music;
using static Stats;

namespace Runner.UI
{
	/// <summary>
	/// Fills a grid with friend leaderboard rows taken from SocialNetworkingManager, or shows a
	/// login panel until the friend list arrives. LoadLeaderboard caps the list at 30, removes
	/// duplicates, sorts by score from high to low, and creates a row for each ready user; users
	/// with a score of -1 become invite rows. Missing avatars are filled in by a coroutine that
	/// polls until every row's image is ready. Each Facebook or friend-score update clears the grid
	/// with Dispose and rebuilds it through Init.
	/// </summary>
	public class FriendListView : MonoBehaviour
	{
	    public static bool GridIsActive = false;
		public UIGrid uiGrid;
		
		public UISprite spriteWindow;
		
		[HideInInspector]
		public List<FriendItem> friendList;
		
		private List<UserInfo> listUsers;
		
		private GameObject facebookLoginView;
		private FacebookLoginController loginController;
		
		
		public static event EventHandler EndFriendLoading;
		
		void OnEnable()
		{
			SocialNetworkingManager.OnFacebookUpdating += OnFacebookUpdate;
			UpdateManager.OnFriendScoreUpdate += OnFacebookUpdate;
			uiGrid.Reposition();
		}

		void OnDisable()
		{
			SocialNetworkingManager.OnFacebookUpdating -= OnFacebookUpdate;
			UpdateManager.OnFriendScoreUpdate -= OnFacebookUpdate;
		}

		void OnDestroy()
		{
			Dispose();
			UpdateManager.OnFriendScoreUpdate -= OnFacebookUpdate;
			friendList = null;
			listUsers = null;
		}
		
		public void Init()
		{
            GridIsActive = true;
			// Rows can be built at once only when the user is logged in and the friend list is
			// loaded. Otherwise, a login panel is added and LoadLeaderboard waits for the
			// friend-list event.
			if (SocialNetworkingManager.isLogged && SocialNetworkingManager.isFriendListLoaded)
			{
				LoadLeaderboard();
			}
			else
			{
				SocialNetworkingManager.OnFacebookFriendListLoaded += LoadLeaderboard;
				// When the list loads, DestroyFacebookComponents removes the panel and detaches
				// itself and the fail handler.
				SocialNetworkingManager.OnFacebookFriendListLoaded += DestroyFacebookComponents;
				SocialNetworkingManager.OnFacebookLoginFail += OnLoginFail;
				
				facebookLoginView = NGUITools.AddChild(uiGrid.transform.parent.gameObject.gameObject, GUIManager.sharedInstance.FacebookFriendsLogin);
				facebookLoginView.GetComponent<UIStretch>().container = uiGrid.transform.parent.gameObject.gameObject;
				
				// Places the panel at the vertical offset of the parent panel's clip region.
				facebookLoginView.transform.localPosition = new Vector3(0,uiGrid.transform.parent.gameObject.gameObject.GetComponent<UIPanel>().baseClipRegion.y,0);
				
				
				loginController = facebookLoginView.GetComponent<FacebookLoginController>();
				// When already logged in, only the list is missing, so the loading widget is shown
				// instead of the login button.
				if (SocialNetworkingManager.isLogged)
				{
					loginController.loginWidjet.SetActive(false);
					loginController.loadingWidjet.SetActive(true);
				}
				else
				{
					// The null check keeps the login handler from being attached twice.
					if (UIEventListener.Get (loginController.btnLogin.gameObject).onClick == null)
						UIEventListener.Get (loginController.btnLogin.gameObject).onClick += OnFaceboockLoginClick;
				}
			}
		}

		private void OnFacebookUpdate()
		{
			// This is a full rebuild: Dispose clears the rows and the login panel, and Init starts
			// over.
			Dispose();
			Init();
		}

		private void OnLoginFail()
		{
			loginController.loginWidjet.SetActive(true);
			loginController.loadingWidjet.SetActive(false);
			
			if (UIEventListener.Get (loginController.btnLogin.gameObject).onClick == null)
				UIEventListener.Get (loginController.btnLogin.gameObject).onClick += OnFaceboockLoginClick;
		}
		
		private void OnFaceboockLoginClick (GameObject sender)
		{
			SoundsManager.PlaySoundButtonClick();
			Statistics.CustomEvent(Events.TryLogin);
			// The handler is detached while a login is in progress so repeated taps do nothing;
			// OnLoginFail reattaches it.
			UIEventListener.Get (loginController.btnLogin.gameObject).onClick -= OnFaceboockLoginClick;
			loginController.loginWidjet.SetActive(false);
			loginController.loadingWidjet.SetActive(true);
			SocialNetworkingManager.Login();
		}

		public void LoadLeaderboard()
		{
			const int maxFriends = 30;
			listUsers = SocialNetworkingManager.GetFriendsList(false);
			// Keeps the first 30 entries in the manager's order, before de-duplication and
			// sorting; for example, 45 users are cut to 30.
			if (listUsers != null && listUsers.Count > maxFriends)
				listUsers.RemoveRange(maxFriends, listUsers.Count - maxFriends);
			if (listUsers != null)
			{
				// Users that share both UserID and ImageName count as duplicates.
				listUsers = HelpScripts.DistinctBy(listUsers, x => new PairKey<string, string>(x.UserID, x.ImageName)).ToList();
			}
			else
				return;
			// Comparing us2 to us1 sorts scores from high to low.
			listUsers.Sort((us1,us2) => us2.GetUserScore().CompareTo(us1.GetUserScore()));
			bool somethingNotReady = false;
			int countReady = 0;
			for (int i = 0, end = listUsers.Count; i < end; i++ )
			{
				// Users that are not ready are skipped. Because countReady counts only the rows
				// created, ranks stay consecutive.
				if (listUsers[i].InfoState != UserInfo.UserInfoState.IS_READY) continue;
				
				GameObject itemGO = NGUITools.AddChild(uiGrid.gameObject, GUIManager.sharedInstance.friendScrollItemPrefab);
				FriendItem item = itemGO.GetComponent<FriendItem>();
				
				// A score of -1 marks a friend who has no score; that friend gets an invite row.
				if (listUsers[i].GetUserScore() == -1)
				{
					item.SetInvitable(this);
					UIEventListener.Get (item.btnInvite.gameObject).onClick += OnInvitableFriendClick;
				}
				else
				{
					item.scoreLabel.text = listUsers[i].GetUserScore().ToString();
				}
				
				item.SetNumber(++countReady);
				
				// Shading follows the list index, so odd indices are filled: i = 1 is filled,
				// while i = 0 and i = 2 are not.
				item.SetFilled(!(i%2 == 0));
				
				
				// The name is the first name plus a last initial; a last name starting with K adds
				// " K.", and an empty last name adds only a trailing space.
				item.SetName(listUsers[i].UserName + " " + 
				             (listUsers[i].UserLastName.Length > 0 ?
				              listUsers[i].UserLastName.Substring (0, 1) + "." 
				              : string.Empty));
				
				item.id = listUsers[i].UserID;

				// The player's own entry, a PlayerInfo, gets the self colour.
				if (listUsers[i] as PlayerInfo != null)
					item.SetLabelColor(GUIManager.sharedInstance.labelFriendItemSelfColor);

				if (listUsers[i].ImageState == UserInfo.UserInfoState.IS_READY
				    && listUsers [i].avatarTexture != null)
				{
					item.avatar.mainTexture = listUsers [i].avatarTexture;
				}
				else
				{
					// The avatar is marked as an error before the manager is asked to reload
					// unloaded images.
					listUsers [i].ImageState = UserInfo.UserInfoState.IS_ERROR;
					somethingNotReady = true;
				}

				item.userInfo = listUsers [i];

				friendList.Add(item);


				
			}
			// A coroutine cannot start on an inactive object, hence the activeInHierarchy check.
			if (somethingNotReady && gameObject.activeInHierarchy)
			{
				SocialNetworkingManager.UpdateUnloadedImage();
				StartCoroutine("UpdateProfileImageCorutinue");
			}

			uiGrid.Reposition();
			
			if (EndFriendLoading != null) EndFriendLoading.Invoke();
		}

		/// <summary>
		/// Each pass waits 2 s, copies every ready avatar into its row, then waits 3.5 s. Passes
		/// repeat while any image is not ready, so they can run until Dispose stops all coroutines.
		/// </summary>
		private IEnumerator UpdateProfileImageCorutinue()
		{
			bool isAnyImageEmpty;
			do
			{
				isAnyImageEmpty = false;
				yield return new WaitForSeconds(2f);
				
				for (var i = 0; i < friendList.Count; i++)
				{
					if (friendList[i].userInfo.ImageState == UserInfo.UserInfoState.IS_READY)
					{
						friendList[i].avatar.mainTexture = friendList[i].userInfo.avatarTexture;
					}
					else
					{
						isAnyImageEmpty = true;							
					}
				}

				yield return new WaitForSeconds(3.5f);
				
			} while (isAnyImageEmpty);
		}

		void OnInvitableFriendClick (GameObject sender)
		{
			// The invite button is a direct child of the row, so the row is read from the button's
			// parent.
			FriendItem friend = sender.transform.parent.GetComponent<FriendItem>();
			SocialNetworkingManager.SendInvitationToFriend(friend.id, friend, null);
		}
		
		/// <summary>
		/// Called from FriendItem.Dispose. It unhooks the invite handler, destroys the row and
		/// re-lays out the grid.
		/// </summary>
		public void RemoveInvitableFriend(FriendItem item)
		{
			UIEventListener.Get (item.btnInvite.gameObject).onClick -= OnInvitableFriendClick;
			friendList.Remove(item);
			NGUITools.Destroy(item.gameObject);
			uiGrid.Reposition();
		}
		
		public void Dispose()
		{
			// Stops the avatar polling, which would otherwise touch rows that are being destroyed.
			StopAllCoroutines();
			SocialNetworkingManager.OnFacebookFriendListLoaded -= LoadLeaderboard;
			DestroyFacebookComponents();
			foreach (FriendItem item in friendList)
			{
				if (item.isInvitable)
				{
					UIEventListener.Get (item.btnInvite.gameObject).onClick -= OnInvitableFriendClick;
				}
			}
			if (friendList != null && friendList.Count > 0)
				friendList.Clear();
			if (listUsers != null && listUsers.Count > 0)
				listUsers.Clear();
			
			// Destroys every grid child, not only the rows in friendList. The loop relies on each
			// destroyed child leaving the grid at once so that childCount falls.
			while (uiGrid.transform.childCount > 0)
				NGUITools.Destroy(uiGrid.transform.GetChild(0).gameObject);
			
			uiGrid.Reposition();
		}

		private void DestroyFacebookComponents()
		{
			// Once the panel is gone, later calls from the event or from Dispose have no further
			// effect.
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
