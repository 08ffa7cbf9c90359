/*
 * Base for consumable shop items; itemCount holds the amount granted, which CoinsItem sets on
 * purchase.
 */
using Runner.InAppPurchase;
using UnityEngine;

namespace Runner.UI
{
	public class ConsumableBase : IAPShopItemBase
	{
		[HideInInspector]
		public int itemCount;
	}
}
