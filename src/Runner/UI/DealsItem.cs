/*
 * Shows a deal's coin and key amounts from its reward setting. When bought, it adds those amounts
 * to the player's purchased totals and turns ads off.
 */
using UnityEngine;

namespace Runner.UI
{

	public class DealsItem : ConsumableBase
	{
		public UILabel labelCoins;
		public UILabel labelKeys;

		int itemCoinCount;
		int itemKeyCount;

		bool noAds;

		public virtual void Init(RewardSetting settings)
		{
			// A null setting, meaning no reward setting matched, leaves the labels unchanged.
			if (settings == null)
				return;

			itemCoinCount = settings.CostInCoins;
			labelCoins.text = itemCoinCount.ToString();
			
			itemKeyCount = settings.CostInKeys;

			labelKeys.text = itemKeyCount.ToString();
			noAds = settings.NoAds;
		}

		public override void BuyItem()
		{
			base.BuyItem();
			// The amounts are looked up again by InAppID at purchase time rather than taken from
			// Init.
			var setting = Settings.settings.RewardSettings.Find(x => x.InAppId == InAppID);
			itemCoinCount = setting.CostInCoins;
			itemKeyCount = setting.CostInKeys;
			
			noAds = true;
			// Stores 0 for AllowAD in the PlayerSettings table, alongside the in-memory noAds
			// flag.
			DbHelper.SaveNow("AllowAD",0,DbHelper.Tables.PlayerSettings);

			DataManager.playerState.AddBuyedCoinCount(itemCoinCount);
			DataManager.playerState.AddBuyedKeyCount(itemKeyCount);

		}
	}
}
