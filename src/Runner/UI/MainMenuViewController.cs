/*
 * Drives the main menu screen. The constructor spawns the menu prefab under the UI root.
 * viewDidAppear then either plays the full entry animation, slides the left column back in, or, in
 * the tutorial, wires only the play button. Most transitions reverse a tween group and push the
 * next screen from tweenFuelBtn's onFinished callback, so each handler clears that list before
 * adding its own delegate. Button colliders and click handlers are switched together by
 * EnableViewListeners and DisableViewListeners, which must stay paired because handlers are
 * attached with +=. The two static flags carry animation state from one visit of the menu to the
 * next.
 */
using Runner.Missions;
using Runner.Missions.DailyMission;
using Runner.PersonController;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Runner.Music;
using UCSS;
using UnityEngine;
using UnityEngine.CrashLog;


namespace Runner.UI
{
    public class MainMenuViewController : ViewControllerBase
    {
        private MainMenuView mainMenuView;
        /// <summary>
        /// Set by the mission and daily mission buttons after they slide the box, fuel and daily
        /// mission buttons out; the next non-tutorial viewDidAppear plays those tweens forward
        /// again and clears it.
        /// </summary>
        public static bool NeedRevertLeftMenu = false;
        /// <summary>
        /// When true, the next non-tutorial viewDidAppear replays the full entry animation even if
        /// tweenAllAtOnce has already advanced, then clears the flag.
        /// </summary>
        public static bool NeedRevertAlltMenu = false;

        public MainMenuViewController(UIRoot uiRoot)
		{
			m_uiRoot = uiRoot;
			// The view is created as a child of the UI root from the shared prefab, and
			// mainMenuView is the MainMenuView component on that instance.
			viewObject = NGUITools.AddChild(m_uiRoot.gameObject, GUIManager.sharedInstance.MainMenuPrefab);
            mainMenuView = viewObject.GetComponent<MainMenuView>();
            // The high score label is taken from the first start-scene platform, so
            // updateTextFields writes the score onto that platform's label.
            mainMenuView.labelHighScore = PlatformManager.sharedInstance.startScenePlatforms[0].highScoreLabel;
		    mainMenuView.tweenAllAtOnce.duration = 0.3f;
        }

		public override void viewWillBackAction()
		{
			// Back on the main menu exits the application instead of popping a view.
			Application.Quit();
		}
				
		public override void viewDidAppear()
		{
            base.viewDidAppear();
		    // In the tutorial only the play button gets a click handler; no events are subscribed
		    // and no other button is enabled here.
		    if (!TutorialManager.TutorialGame)
		    {
                // Touch stays off until EnableViewListeners runs at the end of whichever animation
                // path is taken below.
                GameInputManager.SetTouchEnabledState(false);
		        updateTextFields();
                // Requires BoostList to contain a MotoFuel bonus, since First throws when no
                // element matches.
                mainMenuView.FuelCounter.text = BonusManager.shared.BoostList.First(x => x.BonusType == Bonus.TypeOfBonus.MotoFuel).Amount.ToString();
                // Both subscriptions are removed in viewWillDisAppear, so the labels refresh from
                // these events only while the menu is shown.
                SocialNetworkingManager.OnFacebookUpdating += updateTextFields;
                DailyMissionManager.onStartNewDay += updateTextFields;
                mainMenuView.btnPlay.collider.enabled = true;
                // A tweenFactor of 0 means the entry tween has not advanced, as on first display;
                // the menu then waits for the view's delay and animates in through
                // onReadyForMainMenuAnimation.
                if (mainMenuView.tweenAllAtOnce.tweenFactor == 0 || NeedRevertAlltMenu)
                {
                    NeedRevertAlltMenu = false;
                    mainMenuView.OnReadyForMainMenuAnimation += onReadyForMainMenuAnimation;
                    mainMenuView.StartViewDelay();
                }
                else
                {
                    // Returning from a screen opened by the mission or daily mission button: the
                    // left column was played in reverse, so it is played forward and listeners are
                    // enabled when the fuel button tween ends.
                    if (NeedRevertLeftMenu)
                    {
                        // Clearing first drops the navigation delegate left by the click that slid
                        // the column out, which would otherwise push that screen again when this
                        // tween finishes.
                        mainMenuView.tweenFuelBtn.onFinished.Clear();
                        mainMenuView.tweenBoxBtn.PlayForward();
                        mainMenuView.tweenFuelBtn.AddOnFinished(delegate { EnableViewListeners(); });
                        mainMenuView.tweenFuelBtn.PlayForward();
                        mainMenuView.btnDailyMission.gameObject.transform.parent.gameObject.GetComponent<TweenPosition>().PlayForward();
                        NeedRevertLeftMenu = false;
                    }
                    else
                    {
                        // Nothing was slid out, so the buttons become usable at once without any
                        // animation.
                        EnableViewListeners();
                    }
                    // Resets any hover or pressed tint left on the buttons from before the menu
                    // was left.
                    SetButtonsNormalState();
                }
		    }
		    else
		    {
		        // onBtnPlayClick calls DisableViewListeners, which removes this handler again.
		        UIEventListener.Get(mainMenuView.btnPlay.gameObject).onClick += onBtnPlayClick;
		    }
			mainMenuView.ChangeFOV(75);
		}

        /// <summary>
        /// Blocks touch for 0.2 seconds and then restores it; the wait only takes effect when this
        /// runs as a coroutine.
        /// </summary>
        IEnumerator DisableTouchWhenWaitingAds() {
            GameInputManager.TurnOffTouch(true); yield return new WaitForSeconds(0.2f);
            GameInputManager.TurnOffTouch(false);
        }
		
		private void onReadyForMainMenuAnimation()
		{
		    // Unsubscribed before animating so the handler runs once for each StartViewDelay.
		    mainMenuView.OnReadyForMainMenuAnimation -= onReadyForMainMenuAnimation;
            
            PlayMainMenuAnim(true);
		}
				
		public override void viewWillDisAppear ()
		{
            base.viewWillDisAppear();
		    SocialNetworkingManager.OnFacebookUpdating -= updateTextFields;
            DailyMissionManager.onStartNewDay -= updateTextFields;
			// Colliders and click handlers are switched off so no click can push another view
			// while this one is leaving.
			DisableViewListeners();
			// Stopping the delay and removing the ready handler keeps a pending entry animation
			// from firing after the menu has gone.
			mainMenuView.StopViewDelay();
            mainMenuView.OnReadyForMainMenuAnimation -= onReadyForMainMenuAnimation;
		}
		
		public void updateTextFields()
		{
		    mainMenuView.labelHighScore.text = DataManager.playerState.highScore.ToString();
		    // The [b] prefix is NGUI bold markup; the keys label uses it too.
		    mainMenuView.coinsLabel.text = "[b]" + DataManager.playerState.CoinCountTotal;
            mainMenuView.keysLabel.text = "[b]" + DataManager.playerState.KeyCount;
            // The attention sprite shows while the daily mission is not completed.
            mainMenuView.spriteDailyMissionAttention.gameObject.SetActive(!DailyMissionManager.sharedInstance.isDailyMissionCompleted);
        }

	    private void SetButtonsNormalState()
	    {
            mainMenuView.btnFriends.SetState(UIButtonColor.State.Normal, true);
            mainMenuView.btnDailyMission.SetState(UIButtonColor.State.Normal, true);
            mainMenuView.btnMission.SetState(UIButtonColor.State.Normal, true);
            mainMenuView.btnSettings.SetState(UIButtonColor.State.Normal, true);
            mainMenuView.btnUpgrade.SetState(UIButtonColor.State.Normal, true);
            mainMenuView.btnShop.SetState(UIButtonColor.State.Normal, true);
            mainMenuView.btnCoins.SetState(UIButtonColor.State.Normal, true);
            mainMenuView.btnKeys.SetState(UIButtonColor.State.Normal, true);
            mainMenuView.btnCommunity.SetState(UIButtonColor.State.Normal, true);
            mainMenuView.btnBox.SetState(UIButtonColor.State.Normal, true);
            mainMenuView.btnFuel.SetState(UIButtonColor.State.Normal, true);
	    }

        /// <summary>
        /// Enable touches and hidden buttons
        /// </summary>

        private void EnableViewListeners()
        {
            // Clears the callbacks on btnFuel's TweenPosition, so the delegate that led here does
            // not run again on the next play of that tween.
            mainMenuView.btnFuel.GetComponent<TweenPosition>().onFinished.Clear();
            // The new-character marker is shown only when a newly opened character is pending;
            // DisableViewListeners hides it again.
            if (BonusManager.shared.magicBox.NewOpenCharacter != null)
            {
                mainMenuView.NewIcon.enabled = true;
            }
            GameInputManager.SetTouchEnabledState(true);
            mainMenuView.btnFriends.collider.enabled = true;
            mainMenuView.btnDailyMission.collider.enabled = true;
            mainMenuView.btnMission.collider.enabled = true;
            mainMenuView.btnSettings.collider.enabled = true;
            mainMenuView.btnUpgrade.collider.enabled = true;
            mainMenuView.btnShop.collider.enabled = true;
            mainMenuView.btnCoins.collider.enabled = true;
            mainMenuView.btnKeys.collider.enabled = true;
            mainMenuView.btnCommunity.collider.enabled = true;
            mainMenuView.btnBox.collider.enabled = true;
            mainMenuView.btnFuel.collider.enabled = true;
            UIEventListener.Get(mainMenuView.btnFriends.gameObject).onClick += onBtnFriendClick;
            UIEventListener.Get(mainMenuView.btnDailyMission.gameObject).onClick += onBtnDailyMissionClick;
            UIEventListener.Get(mainMenuView.btnMission.gameObject).onClick += onBtnMissionClick;
            UIEventListener.Get(mainMenuView.btnSettings.gameObject).onClick += onBtnSettingsClick;
            UIEventListener.Get(mainMenuView.btnShop.gameObject).onClick += onBtnShopClick;
            UIEventListener.Get(mainMenuView.btnCoins.gameObject).onClick += onBtnCoinsClick;
            UIEventListener.Get(mainMenuView.btnKeys.gameObject).onClick += onBtnKeysClick;
            // btnPlay's collider is not changed here; viewDidAppear enables it.
            UIEventListener.Get(mainMenuView.btnPlay.gameObject).onClick += onBtnPlayClick;
            UIEventListener.Get(mainMenuView.btnCommunity.gameObject).onClick += onBtnCommunityClick;
            UIEventListener.Get(mainMenuView.btnBox.gameObject).onClick += onBtnBoxClick;
            UIEventListener.Get(mainMenuView.btnFuel.gameObject).onClick += onBtnFuelClick;

            // The flag suppresses a single cooldown refresh and is reset here, so the following
            // enable refreshes again.
            if (!QueueManager.IngoreUpdateAfterClosePopUp)
            {
                QueueManager.UpdateCoolDownForAll();        
            }
            else
            {
                QueueManager.IngoreUpdateAfterClosePopUp = false;
            }
            // Pending magic boxes open their screen as soon as the menu becomes interactive.
            if (BonusManager.shared.magicBox.BoxAmount > 0)
            {
                navigationController.pushViewController(new MagicBoxViewController(m_uiRoot, null));
            }
        }

        private void Started()
        {
            GameInputManager.SetTouchEnabledState(true);
        }

        /// <summary>
        /// Mirrors EnableViewListeners, except that btnPlay's collider stays enabled; each -=
        /// removes one subscription of its handler.
        /// </summary>
        private void DisableViewListeners()
        {
            mainMenuView.NewIcon.enabled = false;
            mainMenuView.btnFriends.collider.enabled = false;
            mainMenuView.btnDailyMission.collider.enabled = false;
            mainMenuView.btnMission.collider.enabled = false;
            mainMenuView.btnSettings.collider.enabled = false;
            mainMenuView.btnUpgrade.collider.enabled = false;
            mainMenuView.btnShop.collider.enabled = false;
            mainMenuView.btnCoins.collider.enabled = false;
            mainMenuView.btnKeys.collider.enabled = false;
            mainMenuView.btnCommunity.collider.enabled = false;
            mainMenuView.btnBox.collider.enabled = false;
            mainMenuView.btnFuel.collider.enabled = false;
            UIEventListener.Get(mainMenuView.btnFriends.gameObject).onClick -= onBtnFriendClick;
            UIEventListener.Get(mainMenuView.btnDailyMission.gameObject).onClick -= onBtnDailyMissionClick;
            UIEventListener.Get(mainMenuView.btnMission.gameObject).onClick -= onBtnMissionClick;
            UIEventListener.Get(mainMenuView.btnSettings.gameObject).onClick -= onBtnSettingsClick;
            UIEventListener.Get(mainMenuView.btnShop.gameObject).onClick -= onBtnShopClick;
            UIEventListener.Get(mainMenuView.btnCoins.gameObject).onClick -= onBtnCoinsClick;
            UIEventListener.Get(mainMenuView.btnKeys.gameObject).onClick -= onBtnKeysClick;
            UIEventListener.Get(mainMenuView.btnPlay.gameObject).onClick -= onBtnPlayClick;
            UIEventListener.Get(mainMenuView.btnCommunity.gameObject).onClick -= onBtnCommunityClick;
            UIEventListener.Get(mainMenuView.btnBox.gameObject).onClick -= onBtnBoxClick;
            UIEventListener.Get(mainMenuView.btnFuel.gameObject).onClick -= onBtnFuelClick;
        }

        /// <summary>
        /// Friends, settings and box screens open at once, without running the menu exit tweens.
        /// </summary>
        private void onBtnFriendClick(	GameObject	sender){
		    GameInputManager.TurnOffTouch(true);
            SoundsManager.PlaySoundButtonClick();
			navigationController.pushViewController(new FriendViewController(m_uiRoot));
        }

		/// <summary>
		/// Slides the box, fuel and daily mission group out and pushes the daily mission screen
		/// when the fuel button tween completes; NeedRevertLeftMenu makes the next viewDidAppear
		/// slide the group back.
		/// </summary>
		private void onBtnDailyMissionClick(	GameObject	sender){
		    SoundsManager.PlaySoundButtonClick();
            GameInputManager.TurnOffTouch(true);
            mainMenuView.tweenFuelBtn.onFinished.Clear();
            mainMenuView.tweenFuelBtn.AddOnFinished(delegate() {
                navigationController.pushViewController(new DailyMissionViewController(m_uiRoot));
            });
            mainMenuView.tweenBoxBtn.PlayReverse();
            mainMenuView.tweenFuelBtn.PlayReverse();
            mainMenuView.btnDailyMission.gameObject.transform.parent.gameObject.GetComponent<TweenPosition>().PlayReverse();
            NeedRevertLeftMenu = true;
        }
		
		/// <summary>
		/// Same exit sequence as the daily mission button, pushing the mission screen instead.
		/// </summary>
		private void onBtnMissionClick(	GameObject	sender){
		    SoundsManager.PlaySoundButtonClick();
            GameInputManager.TurnOffTouch(true);
            mainMenuView.tweenFuelBtn.onFinished.Clear();
            mainMenuView.btnFuel.GetComponent<TweenPosition>().AddOnFinished(delegate {navigationController.pushViewController(new MissionViewController(m_uiRoot));});
            mainMenuView.tweenBoxBtn.PlayReverse();
            mainMenuView.tweenFuelBtn.PlayReverse();
            mainMenuView.btnDailyMission.gameObject.transform.parent.gameObject.GetComponent<TweenPosition>().PlayReverse();
            NeedRevertLeftMenu = true;
        }
		
		private void onBtnSettingsClick(GameObject sender){
            GameInputManager.TurnOffTouch(true);
            SoundsManager.PlaySoundButtonClick();
            // Settings opens as a popup over the menu rather than replacing it.
            navigationController.pushViewControllerPopup(new SettingsViewController(m_uiRoot));
        }
		
		private void onBtnCommunityClick(	GameObject	sender){
			// Opens the community page in the system browser; no sound plays and touch input is
			// not turned off.
			Application.OpenURL("https://www.facebook.com/examplegamepage");
		}
		
		private void onBtnBoxClick(	GameObject	sender){
		    GameInputManager.TurnOffTouch(true);
            SoundsManager.PlaySoundButtonClick();
			navigationController.pushViewControllerPopup(new MagicBoxPopUpController(m_uiRoot));
		}
		
		/// <summary>
		/// The boosters screen is pushed from tweenFuelBtn's finish callback after tweenAllAtOnce
		/// plays in reverse; OnMainMenuTweenFinished is not attached, so the buttons are not
		/// re-enabled by this tween.
		/// </summary>
		private void onBtnFuelClick(	GameObject	sender){
		    GameInputManager.TurnOffTouch(true);
		    SoundsManager.PlaySoundButtonClick();
		    mainMenuView.tweenFuelBtn.onFinished.Clear();
		    mainMenuView.tweenFuelBtn.AddOnFinished(delegate { navigationController.pushViewController(new BoostersViewController(GUIManager.sharedInstance.uiRoot)); });
            mainMenuView.tweenAllAtOnce.PlayReverse();
		}
		
		/// <summary>
		/// Same reverse-then-push sequence as the fuel button, opening the shop.
		/// </summary>
		private void onBtnShopClick(	GameObject	sender){
		    GameInputManager.TurnOffTouch(true);
            SoundsManager.PlaySoundButtonClick();
		    mainMenuView.tweenFuelBtn.onFinished.Clear();
            mainMenuView.tweenFuelBtn.AddOnFinished(delegate { navigationController.pushViewController(new ShopMainController(m_uiRoot)); });
            mainMenuView.tweenAllAtOnce.PlayReverse();
        }
		
		/// <summary>
		/// After the exit tween the shop is pushed as the root view and the coin popup opens on top
		/// of it.
		/// </summary>
		private void onBtnCoinsClick(	GameObject	sender){
		    GameInputManager.TurnOffTouch(true);
            SoundsManager.PlaySoundButtonClick();
            mainMenuView.tweenFuelBtn.onFinished.Clear();
            mainMenuView.tweenFuelBtn.AddOnFinished(delegate ()
            {
                navigationController.pushViewControllerToRoot(new ShopMainController(GUIManager.sharedInstance.uiRoot));
                navigationController.pushViewControllerPopup(new CoinViewController(GUIManager.sharedInstance.uiRoot));
            });
            mainMenuView.tweenAllAtOnce.PlayReverse();
        }
		
		/// <summary>
		/// Same as the coins button, but opens the wrench popup over the shop.
		/// </summary>
		private void onBtnKeysClick(	GameObject	sender)	{
		    GameInputManager.TurnOffTouch(true);
            SoundsManager.PlaySoundButtonClick();
            mainMenuView.tweenFuelBtn.onFinished.Clear();
            mainMenuView.tweenFuelBtn.AddOnFinished(delegate() { 
                navigationController.pushViewControllerToRoot(new ShopMainController(GUIManager.sharedInstance.uiRoot));
                navigationController.pushViewControllerPopup(new WrencheViewController(GUIManager.sharedInstance.uiRoot));
            });
            mainMenuView.tweenAllAtOnce.PlayReverse();
        }

        private void onBtnPlayClick(GameObject sender)
        {
            SoundsManager.PlaySoundButtonClick();
            SoundsManager.PlaySoundBikeStart();
		    // Listeners go off first so no other button can fire while the ride starts; in the
		    // tutorial this also removes the handler that viewDidAppear attached.
		    DisableViewListeners();
            if (TutorialManager.TutorialGame)
            {
                StartGamePlayAnimation();
            }
            else
            {
                MissionManager.sharedInstance.TryEndMissionSet();
                // Cast to float before dividing so the ratio keeps its fraction: 3 of 6 missions
                // gives 0.5 rather than the integer result 0.
                MissionManager.sharedInstance.prevValueMissionProgressBar = (float)MissionManager.sharedInstance.GetCurrentCountMissionToNewMultipler() / MissionManager.sharedInstance.GetCountMissionToNewPlayerLevel();
                // Passing false starts the ride animation and plays the menu out in reverse.
                PlayMainMenuAnim(false);
            }
		}

        private void StartGamePlayAnimation()
        {
            PlayerController.sharedInstance.StartRide = true;
            MainCamera.sharedInstance.PlayStartAnimation();
            // StartGame is subscribed before the jump animation starts, so it is in place when the
            // animation reports that it has finished.
            PlayerAnimationController.playerMainMenuAnimationFinished += StartGame;
            PlayerAnimationController.sharedInstance.PlayJumpToBikeAnimation();
        }

        /// <summary>
        /// Both directions route the end of tweenAllAtOnce through OnMainMenuTweenFinished on
        /// tweenFuelBtn's onFinished; true animates the menu in, and false starts the ride and
        /// animates the menu out.
        /// </summary>
        private void PlayMainMenuAnim(bool playEnableAnim)
        {
            mainMenuView.tweenFuelBtn.onFinished.Clear();
            mainMenuView.tweenFuelBtn.onFinished.Add(new EventDelegate(OnMainMenuTweenFinished));
            if (playEnableAnim)
            {
                SetButtonsNormalState();
                mainMenuView.tweenAllAtOnce.PlayForward();
            }
            else
            {
                StartGamePlayAnimation();
                mainMenuView.ChangeFOV(70, true);
                mainMenuView.tweenAllAtOnce.PlayReverse();
            }
        }

        private void OnMainMenuTweenFinished()
        {
            mainMenuView.tweenFuelBtn.onFinished.Clear();
            // Only a forward play, with the menu animating in, enables the buttons; after the
            // reverse played for the play button they stay disabled.
            if (mainMenuView.tweenAllAtOnce.directionAtOnce == AnimationOrTween.Direction.Forward)
            {
                EnableViewListeners();
            }
        }

        private void StartGame()
        {
            // Unsubscribes itself first so a later jump animation does not start a second game.
            PlayerAnimationController.playerMainMenuAnimationFinished -= StartGame;
            GameManager.TriggerGamePlay();
            navigationController.pushViewController(new GamePlayViewController(m_uiRoot));
            if (!TutorialManager.TutorialGame)
            {
                // The quick bonus offer is shown only outside the tutorial.
                GamePlayView.sharedInstance.ShowQuickBonus(true);
            }
        }
    }
}
