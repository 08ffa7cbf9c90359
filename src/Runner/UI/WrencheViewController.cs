/*
 * Lists the wrench packs found in the view's grids, fills in their store prices and descriptions
 * from PurchaseManager, and starts a store purchase when a pack's buy button is tapped. The tapped
 * pack is kept in LastPurchase, and a successful PurchaseResult credits that pack and refreshes
 * the coin and wrench labels. If the store has no products yet, the prices wait for the next
 * PurchaseManager update. The two TweenPosition components on tweenSprite slide the screen in and
 * out, and Close hands control back to the shop menu.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Runner.InAppPurchase;
using Runner.Music;
using static Stats;
using UnityEngine;

namespace Runner.UI
{
	/// <summary>
	/// Wrench packs bought in the app store, as CoinViewController does for coin packs.
	/// </summary>
	public class WrencheViewController : ViewControllerBase
	{
		private WrencheView wrencheView;
		/// <summary>
		/// Set by OnShopItemClick; KeysPurchaseSuccess credits this item, whatever id the store
		/// result carries.
		/// </summary>
		IAPShopItemBase LastPurchase;
		List<KeysItem> shopItemKeysList;
		/// <summary>
		/// Position tweens on tweenSprite: the first slides the panel in, the second slides it out.
		/// </summary>
		TweenPosition[] move;

		public WrencheViewController(UIRoot uiRoot)
		{
			m_uiRoot = uiRoot;
			viewObject = NGUITools.AddChild(m_uiRoot.gameObject, GUIManager.sharedInstance.Wrenches);
			wrencheView = viewObject.GetComponent<WrencheView>();
			shopItemKeysList = new List<KeysItem>();
			// The packs may sit in either of the view's two grids.
			shopItemKeysList.AddRange(wrencheView.GetComponentsInChildren<KeysItem>(true));
			PurchaseManager.PurchaseResult += KeysPurchaseSuccess;
			FillIapItemPrices();
			move = wrencheView.tweenSprite.GetComponents<TweenPosition>();
			// Both tweens use the off-screen point at ShopMainController.width, so the panel
			// enters from and leaves toward the same side; touch comes back only once the slide-in
			// ends.
			move[0].from = new Vector3(ShopMainController.width, -124, 0);
			move[0].AddOnFinished(() => GameInputManager.TurnOffTouch(false));
			move[1].to = new Vector3(ShopMainController.width, -124, 0);
			GUIManager.nativeBack += Close;
		}

		void FillIapItemPrices()
		{
			Dictionary<string, IAPProduct> iapProductsDict = PurchaseManager.GetIapProductsDict();

			if (iapProductsDict != null && iapProductsDict.Count > 0)
			{
				IAPProduct iapProductItem;

				foreach (IAPShopItemBase shopItemKeys in shopItemKeysList)
				{
					// Store products are keyed by the bundle-qualified id; a pack with no product
					// or no price keeps its current labels.
					iapProductsDict.TryGetValue(PurchaseManager.getIdNameWithBundle(shopItemKeys.InAppID), out iapProductItem);

					if (iapProductItem == null || string.IsNullOrEmpty(iapProductItem.price))
						continue;

					shopItemKeys.SetPrice(iapProductItem.price);

					shopItemKeys.SetDescription(iapProductItem.description);
				}
			}
			else
			{
				// With no products loaded, the prices are filled on the next update.
				// ReinitShopItem unsubscribes first, so each retry listens once and subscribes
				// again only if the store is still empty.
				PurchaseManager.OnPurchaseManagerUpdate += ReinitShopItem;

				PurchaseManager.ReinitPurchase();
			}
		}

		void ReinitShopItem(RefreshEventArgs e)
		{
			PurchaseManager.OnPurchaseManagerUpdate -= ReinitShopItem;

			FillIapItemPrices();
		}

		public override void viewWillBackAction()
		{
			navigationController.popViewController();
		}

		public void KeysPurchaseSuccess(string id, bool result)
		{
			if (!result)
				return;

			SoundsManager.PlaySoundGetSomething();

			LastPurchase.BuyItem();

			UpdateTextFields();
		}

		private void UpdateTextFields()
		{
			wrencheView.labelCoins.text = DataManager.playerState.CoinCountTotal.ToString();
			wrencheView.labelWrenches.text = DataManager.playerState.KeyCount.ToString();
		}

		public void OnShopItemClick(GameObject sender)
		{
			SoundsManager.PlaySoundButtonClick();
			IAPShopItemBase shopItemBase = NGUITools.FindInParents<IAPShopItemBase>(sender.transform);
			LastPurchase = shopItemBase;
			Statistics.CustomEventWithParametrs(Events.Purchase_request, new Dictionary<string, string>(1) { { "Item ID", shopItemBase.InAppID } });
			PurchaseManager.purchaseItem(shopItemBase.InAppID, shopItemBase.itemPurchaseType, PurchaseMethod.NONE);
		}

		public override void viewWillAppear()
		{
			base.viewWillAppear();

			UpdateTextFields();

			for (int i = 0; i < shopItemKeysList.Count; i++)
			{
				// Only packs whose price was filled can be bought; the others lose their collider.
				if (shopItemKeysList[i].Price.Length > 0)
				{
					// viewWillDisAppear never removes the buy handler, so this null check keeps it
					// from being added again each time the screen reappears.
					if (UIEventListener.Get(shopItemKeysList[i].btnBuy.gameObject).onClick == null)
					{
						UIEventListener.Get(shopItemKeysList[i].btnBuy.gameObject).onClick += OnShopItemClick;
						shopItemKeysList[i].btnBuy.collider.enabled = true;
					}
				}
				else
				{
					shopItemKeysList[i].btnBuy.collider.enabled = false;
				}
			}

			UIEventListener.Get(wrencheView.btnHome.gameObject).onClick += onBtnHomeClick;
		}

		public override void viewWillDisAppear()
		{
			base.viewWillDisAppear();

			PurchaseManager.PurchaseResult -= KeysPurchaseSuccess;

			UIEventListener.Get(wrencheView.btnHome.gameObject).onClick -= onBtnHomeClick;
		}

		private void onBtnHomeClick(GameObject sender)
		{
			Close();
		}

		/// <summary>
		/// Slides out with touch off and pops; the shop menu, when there is one under this screen,
		/// slides back in.
		/// </summary>
		void Close()
		{
			GUIManager.nativeBack -= Close;
			SoundsManager.PlaySoundButtonClick();
			// The pop waits until the slide-out ends; touch stays off until then, so no tap lands
			// on the leaving screen.
			move[1].AddOnFinished(() => {
				navigationController.popViewController();
				if (ShopMainController._darkness != null)
					ShopMainController._darkness.SetActive(true);
				GameInputManager.SetTouchEnabledState(true); });
			GameInputManager.SetTouchEnabledState(false);
			wrencheView.darkness.SetActive(false);
			if (ShopMainController._darkness != null)
				ShopMainController._darkness.SetActive(true);
			move[1].ResetToBeginning();
			move[1].PlayForward();
			// _move is null when no shop menu lies under this screen; otherwise the menu's
			// slide-in plays alongside this slide-out.
			if (ShopMainController._move != null)
			{
				ShopMainController._move[0].ResetToBeginning();
				ShopMainController._move[0].PlayForward();
			}
		}
	}
}
