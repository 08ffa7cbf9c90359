/*
 * Holds the daily missions screen's widgets for DailyMissionViewController and, on Awake, restarts
 * the first TweenPosition on tweenSprite so the panel slides in; the second TweenPosition serves
 * the controller's exit.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Runner.UI
{
	public class DailyMissionsView : MonoBehaviour
	{

		public List<Runner.UI.DayTabController> dayTabControllerList;

		public UIButton btnFriends;
		public UIButton btnSettings;
		public UIButton btnShop;
		public UIButton btnHome;
		public UIButton btnCoins;
		public UIButton btnKeys;
		public UILabel labelCoins;
		public UILabel labelKeys;
		public UISprite spriteDailyMission;
		public DailyRuneController dailyRuneController;
		public GameObject tweenSprite;
		public TweenAlpha alpha;
		
		private void Awake()
		{
			TweenPosition tp = tweenSprite.GetComponents<TweenPosition>()[0];
			tp.ResetToBeginning();
			tp.PlayForward();
		}
	}
}
