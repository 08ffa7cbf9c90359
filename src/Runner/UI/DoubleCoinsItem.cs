/*
 * Non-consumable item for doubled coins. It shows a buy button while the item is not owned, and a
 * check mark in its place once it is owned.
 */
using Runner.ToggleBtn;
using Runner.InAppPurchase;
using UnityEngine;

namespace Runner.UI
{

	public class DoubleCoinsItem : NonConsumableBase
	{
		public UISprite spriteCheck;
		
		public DoubleCoinsItem() : base ()
		{
		}

		public override void Awake()
		{
			base.Awake();
			// Caches the buy button's UIToggleStateBtn in toggleBtn after the base setup.
			toggleBtn = btnBuy.GetComponent<UIToggleStateBtn>();
		}
		
		public override void checkItemForPurchasing()
		{
			base.checkItemForPurchasing();
			// Ownership comes from either the saved player flag or a recorded store purchase of
			// this id.
			if (DataManager.playerState.DoubleCoins || PurchaseManager.isItemIdContainsInPurchased(InAppID))
				setItemCompleated();
			else
			{
				btnBuy.gameObject.SetActive(true);
				spriteCheck.gameObject.SetActive(false);
			}
		}
		
		public override void setItemCompleated ()
		{
			base.setItemCompleated ();
			// Setting the player flag makes later checks treat the item as owned even without a
			// store record.
			DataManager.playerState.DoubleCoins = true;
			btnBuy.gameObject.SetActive (false);
			spriteCheck.gameObject.SetActive (true);
		}
	}
}
