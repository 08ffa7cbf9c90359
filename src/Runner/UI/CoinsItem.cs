/*
 * A coin pack in the shop: on purchase it looks up the coin amount for its InAppID in
 * RewardSettings and adds it to the player's bought coins, and its description is built from that
 * same setting.
 */
using System.ComponentModel;
using Runner.InAppPurchase;
using UnityEngine;

namespace Runner.UI
{
	public class CoinsItem : ConsumableBase 
	{
		public override void BuyItem()
		{
			base.BuyItem();
			
			itemCount = Settings.settings.RewardSettings.Find(x => x.InAppId == InAppID).CostInCoins;
			DataManager.playerState.AddBuyedCoinCount(itemCount);			
		}


		public override void SetDescription(string description = "")
		{
			RewardSetting rSetting = Settings.settings.RewardSettings.Find(x => x.InAppId == InAppID);

			if (rSetting == null)
			{
				return;
			}

			// The store description is ignored; a setting with CostInCoins 500 shows "500 coins".
			Description = rSetting.CostInCoins.ToString() + " coins";

			base.SetDescription(string.Empty);
		}
	}
}
