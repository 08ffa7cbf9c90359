/*
 * A shop item tied to a store product through InAppID and a purchase type, both of which are
 * passed to PurchaseManager.purchaseItem when bought.
 */
using Runner.InAppPurchase;
using UnityEngine;

namespace Runner.UI
{
	public class  IAPShopItemBase : ShopItemBase
	{
		public ItemPurchaseType itemPurchaseType;
		public string InAppID;
		
		public override void SetDescription (string description = "")
		{
			// The argument is ignored; the label shows the Description field only when both exist,
			// and otherwise keeps its text.
			if(labelDescription != null && !string.IsNullOrEmpty(Description))
			{
				labelDescription.text = Description;
				return;
			}
		}
		
		
		public enum ItemPurchaseType
		{
			CONSUMABLE = 0,
			NON_CONSUMABLE = 1,
			FOR_ADVERTIZING = 2
		}
		
	}
}
