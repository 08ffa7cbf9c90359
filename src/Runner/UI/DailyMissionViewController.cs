/*
 * Runs the daily missions screen. The constructor places the prefab under the UI root, logs the
 * window opening, sets up the slide tweens and registers for native back. viewWillAppear fills the
 * day tabs and balances, wires the buttons and hooks initDaysTabs to onStartNewDay so the tabs
 * rebuild when a new day starts; viewWillDisAppear undoes all of this. Buttons lead to the shop,
 * coin, key, settings and friends screens, and Close plays the exit tween before popping.
 */
using System.Collections.Generic;
using UnityEngine;
using Runner.Missions;
using static Stats;
using Runner.Missions.DailyMission;

namespace Runner.UI
{
public class DailyMissionViewController : ViewControllerBase
{
	private DailyMissionsView dailyMissionsView;
	bool ADEnable;
	TweenPosition[] move;
	
	public DailyMissionViewController(UIRoot uiRoot)
	{	
		m_uiRoot = uiRoot;
		viewObject = NGUITools.AddChild(m_uiRoot.gameObject, GUIManager.sharedInstance.DailyMissionsPrefab);
		
		Statistics.CustomEventWithParametrs(Events.UI, new Dictionary<string, string>(1){{"Open Window","DailyMissions"}});
				
		dailyMissionsView = viewObject.GetComponent<DailyMissionsView>();
	
		dailyMissionsView.tweenSprite.GetComponents<TweenPosition>();
			move = dailyMissionsView.tweenSprite.GetComponents<TweenPosition>();
			// move[0] slides in from x = ShopMainController.width and move[1] slides out to it;
			// both are needed by Close and the constructor.
			move[0].from = new Vector3(ShopMainController.width, 18, 0);
			move[0].AddOnFinished(()=>GameInputManager.TurnOffTouch(false));
			move[1].to = new Vector3(ShopMainController.width, 18, 0);
		GUIManager.nativeBack += Close;
	}
	
	void Update(bool success, string currencyName, int currencyAwarded)
	{
		UpdateState();
	}
	
	public void initDaysTabs()
	{
		int countDaysInView = DailyMissionManager.sharedInstance.GetCountDaysInView();
		int currentDayInList = DailyMissionManager.sharedInstance.GetCurrentDayNumber();
		// Caps the current day at the number of tabs: tabs before it are shown done, the tab at it
		// is today, later tabs are upcoming. With 5 tabs and day 2, tabs 0 and 1 are done, tab 2
		// is today and 3 and 4 are upcoming; with day 7, all five are done and none is today.
		int daysCountToEnd = (currentDayInList > countDaysInView) ? countDaysInView : currentDayInList;
		
		for( int i = 0, size = dailyMissionsView.dayTabControllerList.Count; i < size; i++) 
		{			
			// The last tab keeps the currency set in the prefab; daysPriceList must hold at least
			// one entry for every other tab.
			if( i < dailyMissionsView.dayTabControllerList.Count - 1)
			{
				if(DailySettings.sharedInstance.daysPriceList[i].dailyCurrency == DailyMissionDay.KEY)
				{				
					dailyMissionsView.dayTabControllerList[i].SetDayCurrencyType(DailyMissionDay.KEY);
				}
				else
				{
					dailyMissionsView.dayTabControllerList[i].SetDayCurrencyType(DailyMissionDay.COIN);
				}
			}
			// The price is written after the currency type because SetDayPrice writes into
			// whichever currency container is active.
			dailyMissionsView.dayTabControllerList[i].SetDayPrice(DailyMissionManager.sharedInstance.GetDailyMissionPrice(i).ToString());
			
			if(i < daysCountToEnd)
			{											
				dailyMissionsView.dayTabControllerList[i].SetDayActive(false);
				dailyMissionsView.dayTabControllerList[i].SetDayDone(true);
			}
			else if(i > daysCountToEnd)
			{
				dailyMissionsView.dayTabControllerList[i].SetDayActive(false);
				dailyMissionsView.dayTabControllerList[i].SetDayDone(false);
			}
			else
			{
				dailyMissionsView.dayTabControllerList[i].SetDayActive(true);
				// Today's tab shows the done mark only once the mission has been completed.
				dailyMissionsView.dayTabControllerList[i].SetDayDone(DailyMissionManager.sharedInstance.isDailyMissionCompleted);
			}
		}
		
		// The rune panel is refreshed together with the tabs, including on each new day.
		dailyMissionsView.dailyRuneController.UpdateDayInfo();
	}
	
	private void UpdateState()
	{
		dailyMissionsView.labelCoins.text = "[b]" + DataManager.playerState.CoinCountTotal.ToString();
		dailyMissionsView.labelKeys.text = "[b]" + DataManager.playerState.KeyCount.ToString();
	}
	
	public override void viewWillBackAction()
	{
		// Back goes straight to the root screen rather than the previous one.
		navigationController.popToRootController();
	}
	
	public override void viewWillAppear()
	{
		base.viewWillAppear();	

		initDaysTabs();
		UpdateState();
		
		UIEventListener.Get(dailyMissionsView.btnHome.gameObject).onClick += onBtnHomeClick;
		UIEventListener.Get(dailyMissionsView.btnFriends.gameObject).onClick += onBtnFriendsClick;
		UIEventListener.Get(dailyMissionsView.btnShop.gameObject).onClick += onBtnShopClick;
		UIEventListener.Get(dailyMissionsView.btnSettings.gameObject).onClick += onBtnSettingsClick;
		UIEventListener.Get(dailyMissionsView.btnCoins.gameObject).onClick += onBtnCoinsClick;
		UIEventListener.Get(dailyMissionsView.btnKeys.gameObject).onClick += onBtnKeysClick;

		DailyMissionManager.onStartNewDay += initDaysTabs;
	}
	
	public override void viewWillDisAppear()
	{
		base.viewWillDisAppear();

		DailyMissionManager.onStartNewDay -= initDaysTabs;
		// Native back is also dropped here, so leaving by any button stops Close from being called
		// later.
		GUIManager.nativeBack -= Close;

		UIEventListener.Get(dailyMissionsView.btnHome.gameObject).onClick -= onBtnHomeClick;
		UIEventListener.Get(dailyMissionsView.btnFriends.gameObject).onClick -= onBtnFriendsClick;
		UIEventListener.Get(dailyMissionsView.btnShop.gameObject).onClick -= onBtnShopClick;
		UIEventListener.Get(dailyMissionsView.btnSettings.gameObject).onClick -= onBtnSettingsClick;
		UIEventListener.Get(dailyMissionsView.btnCoins.gameObject).onClick -= onBtnCoinsClick;
		UIEventListener.Get(dailyMissionsView.btnKeys.gameObject).onClick -= onBtnKeysClick;
	}
	
	private void onBtnCoinsClick(GameObject sender)
	{
		Runner.Music.SoundsManager.PlaySoundButtonClick();
		// The shop is pushed as root first and the coin screen on top, so closing the coin screen
		// reveals the shop.
		navigationController.pushViewControllerToRoot(new ShopMainController(GUIManager.sharedInstance.uiRoot));
		navigationController.pushViewController(new CoinViewController(GUIManager.sharedInstance.uiRoot));
	}
	
	private void onBtnKeysClick(GameObject sender)
	{
		Runner.Music.SoundsManager.PlaySoundButtonClick();
		navigationController.pushViewControllerToRoot(new ShopMainController(GUIManager.sharedInstance.uiRoot));
		navigationController.pushViewController(new WrencheViewController(GUIManager.sharedInstance.uiRoot));
	}
	
	private void onBtnHomeClick(GameObject sender)
	{
		Close();
	}
	
	void Close()
	{
		Runner.Music.SoundsManager.PlaySoundButtonClick();
		GUIManager.nativeBack -= Close;
		// The pop waits for the exit tween, while the panel fades out through the alpha tween in
		// parallel and touch stays disabled.
		move[1].AddOnFinished(()=>
		{
						navigationController.popViewController();
						if(ShopMainController._darkness!=null)	
						ShopMainController._darkness.SetActive(true);
		});
		GameInputManager.SetTouchEnabledState(false);
		move[1].PlayForward();
		dailyMissionsView.alpha.PlayReverse();
	}
	private void onBtnSettingsClick(GameObject sender)
	{
		Runner.Music.SoundsManager.PlaySoundButtonClick();
		navigationController.pushViewControllerToRoot(new SettingsViewController(m_uiRoot));
	}
	
	private void onBtnShopClick(GameObject sender)
	{
		Runner.Music.SoundsManager.PlaySoundButtonClick();
		navigationController.pushViewControllerToRoot(new ShopMainController(GUIManager.sharedInstance.uiRoot));
	}
	
	private void onBtnFriendsClick(GameObject sender)
	{
		Runner.Music.SoundsManager.PlaySoundButtonClick();
		navigationController.pushViewControllerToRoot(new FriendViewController(m_uiRoot));
	}

};
}
