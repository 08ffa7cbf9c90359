/*
 * Shows the offer to continue a run after a crash and carries out either a respawn or the
 * game-over path. The constructor decides what the secondary button offers (a rewarded video, a
 * friend invite, or nothing) from the current respawn price, ad availability and invite history,
 * and records the choice in RespawnType. The main button spends wrenches at the current price. If
 * there are too few, it falls back to a not-enough-money popup and a purchase whose result comes
 * back through PurchaseManager.PropertyChanged. Every respawn route ends in OnSaveBuyed, which
 * raises the price for the next save, triggers the respawn and pops this screen; declining ends in
 * OnSaveCancel.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using Assets.Sources.Managers.Models;
using Runner.InAppPurchase;
using Runner.Missions;
using Runner.Music;
using Runner.Social.CalvevelFacebook;
using static Stats;
using UnityEngine;
using UnityEngine.Advertisements;
using Random = UnityEngine.Random;

namespace Runner.UI
{
    public class SaveMeViewController : ViewControllerBase
    {
        /// <summary>
        /// The price and currency of the current paid respawn, built in OnBtnYesClick and read
        /// again by OnButtonMoneyYesClick and Buy after the not-enough-money popup.
        /// </summary>
        private WhatUserWant _respawnWish;

        /// <summary>
        /// Friends eligible for an invite; being static it is shared across instances, rebuilt by
        /// each constructor and copied before being handed to the invite popup.
        /// </summary>
        private static List<UserInfo> _allowForInviteFriends;
        private bool _needDelayAfterRespawn;
        private bool _isVideoAdAvaible;
        private SaveMeView saveMeView;
        private string InviteMsg = "Let's race together in Bike Rush, and see who is the best!";
        /// <summary>
        /// Set to "Ad" or "Invite" by SetActiveRespwanButton; OnBtnNoClick compares only against
        /// "Ad", so any other value, including the empty default, opens the invite popup.
        /// </summary>
        private string RespawnType = String.Empty;
        public SaveMeViewController(UIRoot uiRoot)
        {
            this.m_uiRoot = uiRoot;
            viewObject = NGUITools.AddChild(m_uiRoot.gameObject, GUIManager.sharedInstance.SaveMePrefab);
            saveMeView = viewObject.GetComponent<SaveMeView>();
            saveMeView.setParentViewController(this);
            _allowForInviteFriends = new List<UserInfo>();
            _allowForInviteFriends = CheckFriendsForInvite();
            // Any one of the three ad sources being ready counts as a video being available.
            _isVideoAdAvaible = Vungle.isAdvertAvailable() || TapjoyLogic.instance.RevivalAdReady || Advertisement.IsReady();
            // The free option is only offered while the price is at most 1; for example, a price
            // of 2 hides the second button and centres the paid one.
            if (DataManager.playerState.RescurationPurchasePrice > 1)
            {
                HideButtonFreeResp();
            }
            else
            {
                if (IsRespawnForInviteAvaible())
                {
                   // With an invite allowed and a video ready, Range(0, 100) returns 0 to 99, so 0
                   // to 74 pick the ad: a 75 in 100 chance of an ad over an invite.
                   if(_isVideoAdAvaible)
                        if (UnityEngine.Random.Range(0, 100) < 75)
                            SetActiveRespwanButton(true);
                        else
                            SetActiveRespwanButton(false);
                    else
                            SetActiveRespwanButton(false);
                }
                else
                {
                    // Without invite eligibility the only free option is the video, and with no
                    // video ready the button is hidden.
                    if (_isVideoAdAvaible)
                        SetActiveRespwanButton(true);
                    else
                        HideButtonFreeResp();
                }
            }


            // This subscription is removed in viewDidDisAppear, while the Close handler is removed
            // in OnSaveBuyed or OnSaveCancel.
            SocialNetworkingManager.OnFaceBookSuccessSendInvite += FaceBookSuccessSendInvite;
            GUIManager.nativeBack += Close;


        }

        /// <summary>
        /// Child 0 of the second button is the invite look and child 1 the ad look, with only one
        /// active at a time; the matching RespawnType decides what a click does.
        /// </summary>
        void SetActiveRespwanButton(bool showAd)
        {
            saveMeView.btnNo.transform.GetChild(0).gameObject.SetActive(!showAd);
            saveMeView.btnNo.transform.GetChild(1).gameObject.SetActive(showAd);
                  
            if(showAd) RespawnType = "Ad";
            else {
                RespawnType = "Invite";
           }

        }
        /// <summary>
        /// Hides the free option and moves the paid button to world x of 0, keeping its height and
        /// depth.
        /// </summary>
        private void HideButtonFreeResp()
        {
            saveMeView.btnNo.gameObject.SetActive(false);
            Vector3 lastPos = saveMeView.btnYes.gameObject.transform.position;
            saveMeView.btnYes.gameObject.transform.position = new Vector3(0, lastPos.y, lastPos.z);
        }
        public override void viewWillBackAction()
        {
            OnSaveCancel();
        }

        public override void viewWillAppear()
        {
            base.viewWillAppear();
            // The "[b]" prefix is NGUI bold markup in the label text.
            saveMeView.labelCoins.text = "[b]" + DataManager.playerState.CoinCountTotal ;
            saveMeView.labelKeys.text = "[b]" + DataManager.playerState.KeyCount;
            saveMeView.btnYesLable.text = DataManager.playerState.RescurationPurchasePrice.ToString();
            // Handlers are added on each appearance and removed in viewWillDisAppear, keeping one
            // registration per button.
            UIEventListener.Get(saveMeView.btnYes.gameObject).onClick+=OnBtnYesClick;
            UIEventListener.Get(saveMeView.btnNo.gameObject).onClick += OnBtnNoClick;
            UIEventListener.Get(saveMeView.BgBtn.gameObject).onClick += OnBtnBgClick;
        }



        /// <summary>
        /// Runs when an invite is sent; Resp(true) respawns and then makes a second pop.
        /// </summary>
        private void FaceBookSuccessSendInvite()
        {

            _needDelayAfterRespawn = true;
            Resp(true);

        }
        public override void viewDidDisAppear()
        {
            SocialNetworkingManager.OnFaceBookSuccessSendInvite -= FaceBookSuccessSendInvite;

        }

        public override void viewWillDisAppear()
        {
            base.viewWillDisAppear();
            UIEventListener.Get(saveMeView.btnYes.gameObject).onClick -= OnBtnYesClick;
            UIEventListener.Get(saveMeView.BgBtn.gameObject).onClick -= OnBtnBgClick;
            UIEventListener.Get(saveMeView.btnNo.gameObject).onClick -= OnBtnNoClick;
        }

        /// <summary>
        /// Post-increment: returns the price before the rise and stores one more, so a price of 1
        /// returns 1 and leaves 2.
        /// </summary>
        public int IncreasemRescurationPurchasePrice()
        {

            return DataManager.playerState.RescurationPurchasePrice++;
        }


        private void OnBtnYesClick(GameObject sender)
        {
            // Halts the view's updates while the payment or popup is pending; the failure paths
            // resume them.
            saveMeView.StopUpdate = true;
            PurchaseManager.actualItemController = this;

            _respawnWish = new WhatUserWant() { Count = DataManager.playerState.RescurationPurchasePrice, Type = Bonus.TypeOfCurrency.WRENCHES };
            // Short-circuit order matters: with isSaveMeSpendKey off no keys are spent at all;
            // otherwise DecreaseKeyCount runs and only its success leads to the respawn.
            if (!GUIManager.sharedInstance.isSaveMeSpendKey || DataManager.playerState.DecreaseKeyCount(_respawnWish.Count))
            {
                OnSaveBuyed();

            }
            else
            {
                // Not enough wrenches: the popup's buttons are wired to this controller, and both
                // of those handlers unhook both again.
                GUIManager.showNotEngoughMoneyPopUp(_respawnWish);
                NotEnoughMoneyCotroller.OnButtonYesClick = OnButtonMoneyYesClick;
                NotEnoughMoneyCotroller.OnButtonNoClick = OnButtonMoneyNoClick;
            }
        }

        /// <summary>
        /// Success callback of the revival video: touch input, disabled before the ad was shown, is
        /// turned back on before respawning.
        /// </summary>
        void AllowFreeRes()
        {
            GameInputManager.SetTouchEnabledState(true);
            _needDelayAfterRespawn = true;
            Resp(false);
        }

        /// <summary>
        /// Failure callback of the revival video: touch comes back and the progress bar resumes,
        /// leaving the player on this screen.
        /// </summary>
        void NotAllow()
        {
            GameInputManager.SetTouchEnabledState(true);
            saveMeView.AllowProgressBarUP();
        }
        /// <summary>
        /// OnSaveBuyed already pops this screen; with doubleScreen the view object, which was
        /// handed to the invite popup, is re-activated and a second pop follows.
        /// </summary>
        void Resp(bool doubleScreen =false)
        {
            OnSaveBuyed();
            if (doubleScreen)
            {
                if (viewObject != null)  viewObject.SetActive(true);
                navigationController.popViewController();
            }

        }

        private void OnButtonMoneyYesClick()
        {
            NotEnoughMoneyCotroller.OnButtonYesClick -= OnButtonMoneyYesClick;
            NotEnoughMoneyCotroller.OnButtonNoClick -= OnButtonMoneyNoClick;
            // Subscribed before FastPurchase so that a result raised during the call is not
            // missed; PropertyChanged unsubscribes itself after one result.
            PurchaseManager.PropertyChanged += PropertyChanged;
            if (PurchaseManager.FastPurchase(_respawnWish, PurchaseMethod.SEMIBUY))
            {
                

            }
            else
            {
               
                // On a false return no respawn happens here and the progress bar is allowed to
                // move again.
                saveMeView.AllowProgressBarUP();
            }
            NotEnoughMoneyCotroller.ControllerInstance.Close();
        }

        void PropertyChanged(System.Object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // The purchase outcome arrives as the property name: "True" leads to Buy, and anything
            // else resumes the view's updates.
            if (e.PropertyName == "True")
            {

                Buy();

            }
            else
            {

                saveMeView.StopUpdate = false;
            }
            PurchaseManager.PropertyChanged -= PropertyChanged;
        }

        private void OnButtonMoneyNoClick()
        {
           
            saveMeView.AllowProgressBarUP();
            NotEnoughMoneyCotroller.OnButtonNoClick -= OnButtonMoneyNoClick;
            NotEnoughMoneyCotroller.OnButtonYesClick -= OnButtonMoneyYesClick;
            NotEnoughMoneyCotroller.ControllerInstance.Close();
        }

        /// <summary>
        /// Spends the wish from the matching balance, wrenches for WRENCHES and coins otherwise;
        /// only a successful deduction leads to a respawn.
        /// </summary>
        public void Buy(AmazonReceipt recive = null)
        {
            bool needUpdate;
            if (_respawnWish.Type == Bonus.TypeOfCurrency.WRENCHES)
            {
                needUpdate = DataManager.playerState.DecreaseKeyCountInShop(_respawnWish.Count);
            }
            else
            {
                needUpdate = DataManager.playerState.DecreaseCoinCountInShop(_respawnWish.Count);
            }

            if (needUpdate)
            {
                OnSaveBuyed();
               
            }
            else
            {
                NotEnoughMoneyCotroller.OnButtonNoClick -= OnButtonMoneyNoClick;
                NotEnoughMoneyCotroller.OnButtonYesClick -= OnButtonMoneyYesClick;
            }
        }

        private void OnBtnBgClick(GameObject sender)
        {
            saveMeView.ProgressBarUp();
        }

        /// <summary>
        /// True when more than 25 whole days have passed since lastTime: 25 days and 23 hours gives
        /// Days of 25 and returns false, while 26 days returns true. The string is parsed in the
        /// current culture, and text it cannot read throws.
        /// </summary>
        private bool TimeDifference(string lastTime)
        {
            
           DateTime dt = DateTime.Parse(lastTime) ;
           if((DateTime.Now-dt).Days > 25)
                return true;
           return false;
        }
        /// <summary>
        /// The friend key is first name plus last name, so it is the same on every start (a string's
        /// GetHashCode is not), and two friends with the same names share a key.
        /// </summary>
        private string GetHash(UserInfo uinfo)
        {
           return String.Concat(uinfo.UserName , uinfo.UserLastName );
        }
        /// <summary>
        /// Returns no friends when not logged in. With no stored invite records every invitable
        /// friend qualifies; otherwise a friend is left out when their name key matches a record 25
        /// days old or younger. A record dated 10 days ago excludes that friend, one dated 30 days
        /// ago does not.
        /// </summary>
        private List<UserInfo> CheckFriendsForInvite()
        {
            var friendsToInvite = new List<UserInfo>();  
            if(!FB.IsLoggedIn)
                return friendsToInvite;

            List<UserInfo> listOfInvitatebleFriends = SocialNetworkingManager.GetOnlyInvitableFriends();
            List<InvitableFriendsList>  invitedBefore = DbHelper.Connection.Table<InvitableFriendsList>().ToList();
            if(invitedBefore.Count == 0)
                friendsToInvite.AddRange(listOfInvitatebleFriends);
            else
            {
                List<string> notAllowForInviteFriends = invitedBefore.Where(x=>!TimeDifference(x.Value)).Select(x=>x.Key).ToList();
                friendsToInvite = listOfInvitatebleFriends.Where(x=>!notAllowForInviteFriends.Contains(GetHash(x))).ToList();
            }

            return friendsToInvite;

        }
        /// <summary>
        /// Needs a logged-in session and at least one full day since the stored LastIviteDate. If
        /// the stored text does not match the exact format, TryParseExact leaves dt at
        /// DateTime.MinValue, so the gap is huge and the day check passes.
        /// </summary>
        private bool IsRespawnForInviteAvaible()
        {
            DateTime dt;
            DateTime.TryParseExact(DbHelper.GetGameAndPlayerSettings("LastIviteDate",DbHelper.Tables.PlayerSettings), "dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out dt);
            bool needShowrespForInviteSc = (DateTime.Now - dt).TotalDays >= 1;
            
            return needShowrespForInviteSc && FB.IsLoggedIn;
        }



        /// <summary>
        /// Acts on the constructor's choice: "Ad" re-checks availability for the revival place
        /// before showing the video, and anything else opens the invite popup with a copy of the
        /// eligible friends.
        /// </summary>
        private void OnBtnNoClick(GameObject sender)
        {
            SoundsManager.PlaySoundButtonClick();
            saveMeView.StopUpdate = true;
            if (RespawnType == "Ad")
            {


                if (AdsManager.AdAvailable(Network.Place.Revival))
                {
                    // Touch is disabled while the video plays; both AllowFreeRes and NotAllow turn
                    // it back on.
                    GameInputManager.SetTouchEnabledState(false);
                    AdsManager.ShowVideoAd(AllowFreeRes, NotAllow,Network.Place.Revival);
                }
                else
                {
                    saveMeView.AllowProgressBarUP();
                }
            }

            else
            {
                navigationController.pushViewControllerPopup(new InvitePopUpController(m_uiRoot, this.viewObject, new List<UserInfo>(_allowForInviteFriends)));
            }
               
               
        }

        /// <summary>
        /// Declining the save pops the screen and discards the save first. Then exactly one
        /// follow-up screen is pushed, checked in order: a new high score, then a magic box count
        /// above zero, then game over.
        /// </summary>
        public void OnSaveCancel()
        {
            this.navigationController.popViewController();

            GameManager.TriggerGameDiscardSave();

            if (DataManager.playerState.UpdateHightScore())
            {
                Statistics.CustomEvent(Events.NewRecord);
                this.navigationController.pushViewController(new NewRecordViewController(m_uiRoot));

            }
            else if (BonusManager.shared.magicBox.BoxAmount > 0)
            {
                this.navigationController.pushViewController(new MagicBoxViewController(m_uiRoot, typeof(GameOverViewController)));
            }

            else
            {
                this.navigationController.pushViewController(new GameOverViewController(m_uiRoot));
            }
            saveMeView.SaveDataAfterObstacle();
            GUIManager.nativeBack -= Close;
            UpdateManager.sharedInstance.SynchWithServerUp();
        }
       /// <summary>
       /// This controller's handler for GUIManager.nativeBack does nothing; it is added in the
       /// constructor and removed in OnSaveBuyed or OnSaveCancel.
       /// </summary>
       private void Close()
        {
          
        } 
          
        /// <summary>
        /// The common end of every respawn path: it unhooks the back handler, raises the price for
        /// the next save, triggers the delayed respawn, pops this screen and reports the purchase
        /// to missions.
        /// </summary>
        private void OnSaveBuyed()
        {
            GUIManager.nativeBack -= Close;
            SoundsManager.PlaySoundBikeRescuration();
            // The return value is ignored; only the stored increase matters.
            IncreasemRescurationPurchasePrice();
            _needDelayAfterRespawn = true;

            if (_needDelayAfterRespawn)
            {
                GameManager.TriggerGameRespawnWithDelay();
            }
            else
            {
                GameManager.TriggerGameRespawn();
            }
            

            navigationController.popViewController();

            MissionManager.CallEvent(MissionManager.EventBuyNResurrection);



        }
    }
}
