/*
 * Runs the upgrades page: it collects every UpgradeItemBase in the view's grid and wires their buy
 * buttons. On a click it prices the item's next level from the boost settings, checks that the
 * player can pay, applies the upgrade and deducts coins or wrenches. Purchases completed through
 * PurchaseManager arrive in UpgradePurchaseResult, which applies the upgrade to LastPurchase with
 * no deduction here. Closing slides the page out to the right and replays the shop hub's slide-in.
 */
using System;
using System.Linq;
using UnityEngine;
using System.Collections.Generic;
using Runner;
using Runner.InAppPurchase;
using static Stats;

namespace Runner.UI
{
	public class UpgradesViewController : ViewControllerBase
	{
		private UpgradesView upgradesView;
		private List<UpgradeItemBase> listUpgrades;
		private TweenPosition[] move;

		public int currencyAmount;
		public bool ADEnable;

		public UpgradeItemBase LastPurchase;
		public WhatUserWant UpgradeWish;

		public UpgradesViewController(UIRoot uiRoot)
		{
			this.m_uiRoot = uiRoot;
			listUpgrades = new List<UpgradeItemBase>();
			this.viewObject = NGUITools.AddChild(this.m_uiRoot.gameObject, GUIManager.sharedInstance.Upgrades);
			upgradesView = viewObject.GetComponent<UpgradesView>();

            listUpgrades.AddRange(upgradesView.Grid.GetComponentsInChildren<UpgradeItemBase>());

            move = upgradesView.tweenSprite.GetComponents<TweenPosition>();

		    // The page enters from the right and leaves to the right, one hub width away.
		    move[0].from = new Vector3(ShopMainController.width, -124f, 0f);
			move[1].to = new Vector3(ShopMainController.width, -124f, 0);
			GUIManager.nativeBack += Close;
		}

		#region ViewControllerBase implementation

		public override void viewWillBackAction()
		{
            navigationController.popViewController();
		}

		public override void viewWillAppear ()
		{
			base.viewWillAppear ();
			UpdateTextFields();

			UIEventListener.Get(upgradesView.btnHome.gameObject).onClick += onBtnHomeClick;
			PurchaseManager.PurchaseResult += UpgradePurchaseResult;

			for(int i = 0; i < listUpgrades.Count; i++)
			{
                // Plain assignment replaces any earlier handler, so repeated appearances do not
                // stack buy calls; viewWillDisAppear does not remove these handlers.
                UIEventListener.Get(listUpgrades[i].btnBuy.gameObject).onClick = OnBuyItem;
                listUpgrades[i].labelDuration.text = listUpgrades[i].BonusDuration().ToString();
			}
		}

		public override void viewWillDisAppear ()
		{
			base.viewWillDisAppear();
			PurchaseManager.PurchaseResult -= UpgradePurchaseResult;
			UIEventListener.Get(upgradesView.btnHome.gameObject).onClick -= onBtnHomeClick;
		}

		#endregion

		private void UpdateTextFields()
		{
			upgradesView.labelCoins.text = DataManager.playerState.CoinCountTotal.ToString();
			upgradesView.labelWrenches.text = DataManager.playerState.KeyCount.ToString();
		}

		private void OnBuyItem(GameObject sender)
		{
			Music.SoundsManager.PlaySoundButtonClick();
            // This lookup needs the buy button to be a direct child of its item object.
            LastPurchase = sender.transform.parent.GetComponent<UpgradeItemBase>();
			// Set before the cap check, so PurchaseManager points at this controller even when
			// nothing is bought.
			PurchaseManager.lastPurchase.itemType = PurchaseItemType.UPGRADE;
			PurchaseManager.actualItemController = this;

			if (LastPurchase.isItemMaxLevel())
				return;

            float idx = LastPurchase.CurrentItemLevel();
			string ItemName = LastPurchase.Title + idx.ToString ();

			Boost boost = Settings.settings.coinsPurchaseSettings.Boosts.Find (x => x.Name == ItemName);

			// Follows the same key-first rule as UpgradeItemBase.updateProgressBar, so the charge
			// matches the price shown; the coin branch leaves Type at its default.
			if (boost.CostInKeys != 0) {
				UpgradeWish = new WhatUserWant () { Count = boost.CostInKeys, Type = Bonus.TypeOfCurrency.WRENCHES };
			} else {
				UpgradeWish = new WhatUserWant () { Count =boost.CostInCoins };
			}

			bool result = DataManager.playerState.CanDecrease(UpgradeWish);

			if (result) {
				Buy ();
				// Logged after Buy, so the level reported is the one just reached.
				Statistics.CustomEventWithParametrs (Stats.Events.Buy_Upgrade, new Dictionary<string,string> () {
					{ LastPurchase.Title, LastPurchase.CurrentItemLevel ().ToString () }
				});
			}
		}

		public void Buy()
		{
			Music.SoundsManager.PlaySoundGetSomething();

			// The item's level rises before the charge, but the price was already fixed in
			// UpgradeWish.
			LastPurchase.buyItem();

			if (UpgradeWish.Type == Bonus.TypeOfCurrency.WRENCHES) {
				DataManager.playerState.DecreaseKeyCountInShop (UpgradeWish.Count);
			} else {
				DataManager.playerState.DecreaseCoinCountInShop (UpgradeWish.Count);
			}
			UpdateTextFields();
		}

		public void UpgradePurchaseResult (string id, bool result)
		{
			if (!result)
				return;

			Music.SoundsManager.PlaySoundGetSomething();

            // Only the upgrade is applied here; nothing is deducted from coins or wrenches.
            LastPurchase.buyItem();
			UpdateTextFields();
		}

		private void onBtnHomeClick(GameObject sender)
		{
			Close();
		}

		void Close()
		{
			GUIManager.nativeBack -= Close;
			Music.SoundsManager.PlaySoundButtonClick();
			move[1].AddOnFinished(delegate() {
                navigationController.popViewController();
                ShopMainController._darkness.SetActive(true);
                GameInputManager.SetTouchEnabledState(true);
			});
			GameInputManager.SetTouchEnabledState(false);
			upgradesView.darkness.SetActive(false);
			ShopMainController._darkness.SetActive(true);
			move[1].PlayForward();
			// Skipped once ShopMainView has been destroyed and has cleared _move.
			if (ShopMainController._move != null) {
				ShopMainController._move[0].ResetToBeginning();
				ShopMainController._move[0].PlayForward();
			}
		}
	}
}
