/*
 * Drives the end-of-run screen, which has two stages inside one GameOverView instance: a
 * mission-progress stage, then a friends stage with navigation buttons. The constructor builds the
 * view from the prefab, primes the slide-in tweens and sets up the mission stage. viewWillAppear
 * plays the intro animations once, or rewires the friends stage when the screen returns to it. The
 * next button slides the mission panel out; when the bottom menu finishes hiding, the mission
 * stage is torn down and the menus come back for the friends stage. The isMissionScreen flag
 * selects which stage the appear, disappear and back handlers act on, and the native back handler
 * moves from a do-nothing method to Close at that switch.
 */
using System;
using UnityEngine;
using Runner;
using Runner.Missions;
using Runner.Music;
using Runner.Social.FriendsBeater;
using Runner.Social;

namespace Runner.UI
{
	public class GameOverViewController : ViewControllerBase
	{
		#region Variables
		/// <summary>
		/// Component on the instantiated prefab; every screen element and tween is reached through
		/// it.
		/// </summary>
		private GameOverView gameOverView;
		private TweenPosition[] move;
		/// <summary>
		/// Set on the first appearance of the mission stage so later calls to viewWillAppear do not
		/// replay the intro tweens.
		/// </summary>
		private bool animationPlayBefore;
		/// <summary>
		/// Only initMissionView, called from the constructor, sets this true; initFriendView clears
		/// it.
		/// </summary>
		private bool isMissionScreen = true;
		#endregion

		#region Constructor
		public GameOverViewController (UIRoot uiRoot)
		{
			m_uiRoot = uiRoot;
			viewObject = NGUITools.AddChild (m_uiRoot.gameObject, GUIManager.sharedInstance.GameOverPrefab);
			gameOverView = viewObject.GetComponent<GameOverView> ();

			// setup screens
			isMissionScreen = true;
			// Both panels start one screen width to the right, so playing their tweens forward
			// slides them in from the right edge; the y values 14 and 18 are kept in every later
			// from and to vector.
			gameOverView.tweenMissionsSprite.from = new Vector3(ShopMainController.width, 14, 0);
			gameOverView.tweenFriendsSprite.from = new Vector3(ShopMainController.width, 18, 0);

			//init mission screen
			initMissionView();
			gameOverView.missionListView.Duplicate();

			// update mission text fields
			UpdateManager.OnFriendScoreUpdate += updateTextFields;
			
			// register native back action
			GUIManager.nativeBack += EmptyClose;
		}
		#endregion

		#region ViewController implementation for Mission view.
		/// <summary>
		/// Called by Close once the friends panel has slid out; which branch runs depends on
		/// isMissionScreen at that moment.
		/// </summary>
		public override void viewWillBackAction ()
		{
			// On the mission stage, back only tears down the mission stage; on the friends stage
			// it returns to the root controller and signals that the game has finished.
			if (isMissionScreen) {
				disableMissionView();
			} else {
				// return to the main menu
				navigationController.popToRootController();
				// kill back music 
				GameManager.TriggerGameFinished();
			}
		}

		public override void viewWillAppear ()
		{
			base.viewWillAppear ();
			// register native back action
			if(GUIManager.nativeBackIsEmty){
				// RemoveAllBackEvents clears the back handlers before a shop or settings
				// controller is pushed, so when this screen appears again with none registered,
				// Close is attached again.
				GUIManager.nativeBack += Close;
			}

			// On the mission stage, viewWillDisAppear only disables the list view, so here the
			// list is re-enabled; on the friends stage, initFriendView attaches again the handlers
			// that disableFriendsView removed.
			if (isMissionScreen) {
				gameOverView.missionListView.EnableView();
				// play animation once 
				if(!animationPlayBefore)
				{
					animationPlayBefore = true;

					// play animation
					gameOverView.tweenMissionsSprite.ResetToBeginning ();
					// The interstitial cooldown is updated once the mission panel finishes sliding
					// in; onBtnNextClick clears this callback before reusing the tween to slide
					// the panel out.
					gameOverView.tweenMissionsSprite.AddOnFinished(() => 
					{
						QueueManager.UpdateCoolDownFor("showInterstitialAD");
					});

					gameOverView.tweenMissionsSprite.PlayForward ();
					
					// The top and bottom menus are reset and played forward alongside the mission
					// panel; later transitions hide them with PlayReverse and show them again with
					// PlayForward.
					gameOverView.tweensTopMenu.ResetToBeginning ();
					gameOverView.tweensTopMenu.PlayForward ();
					
					gameOverView.tweensBottomMenu.ResetToBeginning ();
					gameOverView.tweensBottomMenu.AddOnFinished (() => {
					});
					gameOverView.tweensBottomMenu.PlayForward ();
				}
			} else {
				// init view
				initFriendView();
			}
		}
		#endregion

		#region Assign local actions

		/// <summary>
		/// Shows the mission stage with its next button and score labels, attaches the next handler
		/// and the list's onChange handler, and fills the progress widgets once through
		/// updateMissionList.
		/// </summary>
		private void initMissionView(){
			// set flag
			isMissionScreen = true;

			// mission next button
			gameOverView.btnNext.gameObject.SetActive(true);
			UIEventListener.Get(gameOverView.btnNext.gameObject).onClick += onBtnNextClick;

			// show mission progress
			gameOverView.screenMission.gameObject.SetActive(true);

			gameOverView.labelCoins.gameObject.SetActive(true);
			gameOverView.labelCoinsCount.gameObject.SetActive(true);
			gameOverView.labelTotalScore.gameObject.SetActive(true);
			gameOverView.labelKeys.gameObject.SetActive(true);

			// disable buy coin and key buttons
			gameOverView.btnCoins.gameObject.SetActive (true);
			gameOverView.btnKeys.gameObject.SetActive (true);
			// The coin and key buttons stay visible, but their UIButton components are disabled
			// and they get no click handlers until initFriendView enables them.
			gameOverView.btnCoins.enabled = false;
			gameOverView.btnKeys.enabled = false;

			gameOverView.missionListView.Init();
			updateMissionList ();
			// Subscribed after the first updateMissionList call, so later list or set changes
			// repeat the label and progress-bar refresh.
			gameOverView.missionListView.onChange += updateMissionList;
		}
		
		
		/// <summary>
		/// Undoes initMissionView's subscriptions and the EndProgressAnimation subscription that
		/// updateMissionList may add. It clears the level-up and change flags so the next update
		/// starts without them, and hides the next button and mission panel.
		/// </summary>
		private void disableMissionView(){
			
			// delvie action from event
			gameOverView.missionListView.onChange -= updateMissionList;
			MagicTransform.shared.EndProgressAnimation -= EndProgressAnimation;
			
			// remove btnNext action
			UIEventListener.Get(gameOverView.btnNext.gameObject).onClick -= onBtnNextClick;
			
			// disable flag isLvlUp, and haveChange
			MissionManager.sharedInstance.haveChange = false;
			MissionManager.sharedInstance.LvlUp = false;

			// disable mission next button
			gameOverView.btnNext.gameObject.SetActive(false);
			// disable screen view
			gameOverView.screenMission.gameObject.SetActive(false);
		}

		// call, when mission list or mission set was change
		private void updateMissionList()
		{
			// On a level-up the set is reported as complete against the previous level. If
			// GetCountMissionToNewPlayerLevel() returns 5 and PlayerMultiplier is 3, the labels
			// read 4 OF 4 COMPLETE and x2, and EndProgressAnimation is subscribed to
			// MagicTransform's event of the same name.
			if(MissionManager.sharedInstance.LvlUp)
			{
				int setMissionCount = MissionManager.sharedInstance.GetCountMissionToNewPlayerLevel() - 1;
				gameOverView.labelProgressMissionSet.text = "[b]" + setMissionCount + " OF " + setMissionCount  + " COMPLETE";
				gameOverView.labelCurrentMultipler.text = "[b]x" + (DataManager.playerState.PlayerMultiplier - 1).ToString(); 

				// add listener
				MagicTransform.shared.EndProgressAnimation+= EndProgressAnimation;

				// make progress bar animation
				ProgressUP();
			}else
			{
				// update text fields
				gameOverView.labelProgressMissionSet.text = "[b]" + MissionManager.sharedInstance.GetCurrentCountMissionToNewMultipler() + 
					" OF " + MissionManager.sharedInstance.GetCountMissionToNewPlayerLevel() + " COMPLETE";
				// Otherwise the labels show the live counts, for example 2 OF 5 COMPLETE, and the
				// current multiplier.
				gameOverView.labelCurrentMultipler.text = "[b]x" + (DataManager.playerState.PlayerMultiplier).ToString(); 
				
				// make progress bar animation
				ProgressUP();
			}

			// update fields
			updateTextFields();
		}

		/// <summary>
		/// Handler for MagicTransform's EndProgressAnimation event; it resets the stored previous
		/// bar value to 0, so the next animated update in ProgressUP starts the bar from empty.
		/// </summary>
		private void EndProgressAnimation()
		{
			// hide and run animation
			MagicTransform.shared.HideAndRun(gameOverView);

			// clear previuous progress bar value
			MissionManager.sharedInstance.prevValueMissionProgressBar = 0.0f;
		}

		/// <summary>
		/// Sets the mission-set bar to the completed fraction. When haveChange is false it sets the
		/// value directly. Otherwise it starts from prevValueMissionProgressBar, hands the target
		/// to MagicTransform.SmoothStep, and clears haveChange so only one update per change
		/// animates.
		/// </summary>
		private void ProgressUP()
		{
			// The count is cast to float before dividing so the fraction is not truncated: 2
			// completed of 5 gives 0.4 rather than 0.
			float value = (float)MissionManager.sharedInstance.GetCurrentCountMissionToNewMultipler() / MissionManager.sharedInstance.GetCountMissionToNewPlayerLevel();

			// make animation
			if(!MissionManager.sharedInstance.haveChange)
				gameOverView.progressBarMissionSet.value = value; 
			else
			{
				// update value
				gameOverView.progressBarMissionSet.value = MissionManager.sharedInstance.prevValueMissionProgressBar;

				// make progress bar animation
				MagicTransform.shared.SmoothStep(value, // value
				                                 gameOverView.progressBarMissionSet);

				// clear flag
				MissionManager.sharedInstance.haveChange = false;
			}
		}
		
		// update text fields
		private void updateTextFields(){
			// Refreshed both from updateMissionList and from UpdateManager.OnFriendScoreUpdate;
			// the int cast drops any fraction of the score, so 1234.9 shows as 1234.
			gameOverView.labelCoins.text = "[b]" + DataManager.playerState.CoinCountTotal.ToString();
			gameOverView.labelCoinsCount.text = DataManager.playerState.CoinCount.ToString();
			gameOverView.labelTotalScore.text = ((int) DataManager.playerState.CurrentScores).ToString();
			gameOverView.labelKeys.text = "[b]" + DataManager.playerState.KeyCount.ToString();
		}
		#endregion

		#region Methods Friend GameOver Screen
		/// <summary>
		/// Called on the next click and on each later viewWillAppear of the friends stage; the list
		/// view is initialised only on the first call, while isMissionScreen is still true.
		/// </summary>
		private void initFriendView(){
			if (isMissionScreen)
			{
				gameOverView.friendListView.Init ();
			}

			isMissionScreen = false;

			// enable friend screen
			gameOverView.screenFriend.gameObject.SetActive (true);
			// The coin and key buttons become interactive here, paired with the click handlers
			// attached below.
			gameOverView.btnCoins.enabled = true;
			gameOverView.btnKeys.enabled = true;

			// enable buttons
			gameOverView.btnHome.gameObject.SetActive (true);
			gameOverView.btnShop.gameObject.SetActive (true);
			gameOverView.btnSettings.gameObject.SetActive (true);
			gameOverView.btnRetry.gameObject.SetActive (true);

			// assign action
			UIEventListener.Get(gameOverView.btnHome.gameObject).onClick += onBtnHomeClick;
			UIEventListener.Get(gameOverView.btnShop.gameObject).onClick += onBtnShopClick;
			UIEventListener.Get(gameOverView.btnSettings.gameObject).onClick += onBtnSettingsClick;
			UIEventListener.Get(gameOverView.btnCoins.gameObject).onClick += onBtnCoinsClick;
			UIEventListener.Get(gameOverView.btnKeys.gameObject).onClick += onBtnKeysClick;
			UIEventListener.Get(gameOverView.btnRetry.gameObject).onClick += onBtnRetryClick;

			UIEventListener.Get(gameOverView.btnShareFacebook.gameObject).onClick += onBtnShareFacebookClick;
		}

		/// <summary>
		/// Detaches exactly the handlers that initFriendView attaches, so alternating appear and
		/// disappear calls keep one subscription per button.
		/// </summary>
		private void disableFriendsView(){
			// delete action 
			UIEventListener.Get(gameOverView.btnHome.gameObject).onClick -= onBtnHomeClick;
			UIEventListener.Get(gameOverView.btnShop.gameObject).onClick -= onBtnShopClick;
			UIEventListener.Get(gameOverView.btnSettings.gameObject).onClick -= onBtnSettingsClick;
			UIEventListener.Get(gameOverView.btnCoins.gameObject).onClick -= onBtnCoinsClick;
			UIEventListener.Get(gameOverView.btnKeys.gameObject).onClick -= onBtnKeysClick;
			UIEventListener.Get(gameOverView.btnRetry.gameObject).onClick -= onBtnRetryClick;

			UIEventListener.Get(gameOverView.btnShareFacebook.gameObject).onClick -= onBtnShareFacebookClick;
		}
		#endregion

		#region Destroy and Delegate
		public override void viewWillDisAppear ()
		{
			base.viewWillDisAppear ();
			// hide all

			if (isMissionScreen) {
				// The mission stage only disables its list here; its next and onChange handlers
				// stay attached.
				gameOverView.missionListView.DisableView();
			} else {
				disableFriendsView();
			}
		}

		/// <summary>
		/// Drops the OnFriendScoreUpdate subscription added in the constructor and disposes the
		/// friend list view.
		/// </summary>
		private void OnDestroy()
		{
			// dispose delegates
			UpdateManager.OnFriendScoreUpdate -= updateTextFields;
			gameOverView.friendListView.Dispose ();
		}
		#endregion

		#region Button delegate
		/// <summary>
		/// Slides the friends panel out to the left over 0.4 s while both menus hide; the
		/// controller pops and the run restarts only when the panel tween finishes.
		/// </summary>
		private void onBtnRetryClick(GameObject sender){
			// play
			SoundsManager.PlaySoundButtonClick ();

			// Clearing first replaces any callback left from an earlier Close or retry, so only
			// this restart sequence runs when the tween ends.
			gameOverView.tweenFriendsSprite.onFinished.Clear();
			gameOverView.tweenFriendsSprite.AddOnFinished( ()=>{
				// pop viewController
				navigationController.popViewController();

				// ScreenFlash
				GUIManager.sharedInstance.ShowScreenFlash();

				// retry game
				GameManager.TriggerGameRestart ();

				// disable quick bonus timer
				GamePlayView.sharedInstance.ShowQuickBonus(false);

				// restart frient beater
				FriendsScoreBeater.RestartBeat();
			});

			// change animation values
			gameOverView.tweenFriendsSprite.to = new Vector3(-1.0f * ShopMainController.width, 18, 0);
			gameOverView.tweenFriendsSprite.from = new Vector3(0,18,0);
			gameOverView.tweenFriendsSprite.duration = 0.4f;

			// play animation
			gameOverView.tweenFriendsSprite.ResetToBeginning();
			gameOverView.tweenFriendsSprite.PlayForward ();

			// Clearing the menu callbacks stops the handler set in onBtnNextClick from playing the
			// menus forward again when they finish reversing.
			gameOverView.tweensBottomMenu.onFinished.Clear();
			gameOverView.tweensTopMenu.onFinished.Clear();
			gameOverView.tweensBottomMenu.PlayReverse ();
			gameOverView.tweensTopMenu.PlayReverse ();
		}

		private void onBtnCoinsClick(GameObject sender){
			// play
			SoundsManager.PlaySoundButtonClick();
			// The back handlers are cleared before leaving; viewWillAppear registers Close again
			// when this screen reappears with none registered.
			GUIManager.RemoveAllBackEvents();

			// do action
			navigationController.pushViewController (new ShopMainController (GUIManager.sharedInstance.uiRoot));
			// The shop is pushed first, so the coin controller sits on top of it in the navigation
			// stack.
			navigationController.pushViewController (new CoinViewController (GUIManager.sharedInstance.uiRoot));
		}

		private void onBtnKeysClick(GameObject sender){
			// play
			SoundsManager.PlaySoundButtonClick();
			GUIManager.RemoveAllBackEvents();
			
			// do action
			navigationController.pushViewController (new ShopMainController (GUIManager.sharedInstance.uiRoot));
			// Same order as the coin button, with the key controller on top of the shop.
			navigationController.pushViewController (new WrencheViewController (GUIManager.sharedInstance.uiRoot));
		}

		private void onBtnHomeClick(GameObject sender){
			Close ();
		}

		private void onBtnSettingsClick(GameObject sender){
			GUIManager.RemoveAllBackEvents();
			// play
			SoundsManager.PlaySoundButtonClick();
			
			// do action
			navigationController.pushViewController (new SettingsViewController (m_uiRoot));
		}

		private void onBtnShopClick(GameObject sender){
			GUIManager.RemoveAllBackEvents();

			// play
			SoundsManager.PlaySoundButtonClick();
			
			// do action
			navigationController.pushViewController (new ShopMainController (GUIManager.sharedInstance.uiRoot));
		}

		/// <summary>
		/// The friends-stage handlers are attached at once, before the transition animations start.
		/// </summary>
		private void onBtnNextClick(GameObject sender){
			// play
			SoundsManager.PlaySoundButtonClick();
			
			// init friend view
			initFriendView ();

			// Once the menus finish hiding, they are played forward again so they reappear with
			// the friends panel. The mission screen is taken down and the back action moves from
			// the empty handler to Close at that point.
			gameOverView.tweensBottomMenu.onFinished.Clear();
			gameOverView.tweensBottomMenu.AddOnFinished(()=>{
				// disable next button 
				gameOverView.btnNext.gameObject.SetActive(false);
				disableMissionView();

				gameOverView.tweensBottomMenu.PlayForward ();
				gameOverView.tweensTopMenu.PlayForward ();
				
				// fix bug for mission screen
				GUIManager.nativeBack -= EmptyClose;
				// fix bug for mission screen
				GUIManager.nativeBack += Close;
			});

			// prepare 
			gameOverView.tweenMissionsSprite.to = new Vector3(-1.0f * ShopMainController.width, 14, 0);
			// The mission panel now slides from the centre to one width left, while the friends
			// panel plays forward from the right-hand start set in the constructor.
			gameOverView.tweenMissionsSprite.from = new Vector3(0,14,0);

			// play animation
			gameOverView.tweenMissionsSprite.onFinished.Clear();
			gameOverView.tweenMissionsSprite.ResetToBeginning();
			gameOverView.tweenMissionsSprite.PlayForward ();
			gameOverView.tweenFriendsSprite.PlayForward ();

			gameOverView.tweensBottomMenu.PlayReverse ();
			gameOverView.tweensTopMenu.PlayReverse ();
		}

		/// <summary>
		/// Do-nothing back handler registered by the constructor, so native back is ignored while
		/// the mission stage is shown.
		/// </summary>
		private void EmptyClose()
		{

		}

		// close screen
		private void Close()
		{
			// play
			SoundsManager.PlaySoundButtonClick();
			
			// delete action
			GUIManager.RemoveAllBackEvents();
			
			// Same slide-out as retry, but the finishing callback calls viewWillBackAction, which
			// on the friends stage returns to the root controller; the menu callbacks are cleared
			// for the same reason as in onBtnRetryClick.
			gameOverView.tweenFriendsSprite.onFinished.Clear();
			gameOverView.tweenFriendsSprite.AddOnFinished( ()=>{
				this.viewWillBackAction();
				// ScreenFlash
				GUIManager.sharedInstance.ShowScreenFlash();
			});

			// change animation values
			gameOverView.tweenFriendsSprite.to = new Vector3(-1.0f * ShopMainController.width, 18, 0);
			gameOverView.tweenFriendsSprite.from = new Vector3(0,18,0);
			gameOverView.tweenFriendsSprite.duration = 0.4f;

			// play animation
			gameOverView.tweenFriendsSprite.ResetToBeginning();
			gameOverView.tweenFriendsSprite.PlayForward ();
			
			gameOverView.tweensBottomMenu.onFinished.Clear();
			gameOverView.tweensTopMenu.onFinished.Clear();
			gameOverView.tweensBottomMenu.PlayReverse ();
			gameOverView.tweensTopMenu.PlayReverse ();
		}

		private void onBtnShareFacebookClick(GameObject sender){
			// play
			SoundsManager.PlaySoundButtonClick();
			
			// Sharing is handed entirely to SocialNetworkingManager; this screen changes no state
			// of its own here.
			SocialNetworkingManager.ShareToFacebook();
		}
		#endregion
	}
}
