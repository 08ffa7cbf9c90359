/*
 * Runs the coin purchase screen. The constructor places the Coin prefab under the UI root, gathers
 * its CoinsItem entries, subscribes to purchase results, fills store prices and sets up the
 * slide-in and slide-out tweens. A buy click records the item in LastPurchase and asks
 * PurchaseManager to buy it; a successful result then credits that item through BuyItem and
 * refreshes the balance labels. Close plays the exit tween and pops the screen when it finishes.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Runner;
using Runner.InAppPurchase;
using Runner.Music;
using static Stats;
using UnityEngine;

namespace Runner.UI
{
	public class CoinViewController: ViewControllerBase 
	{
		private CoinView сoinView;
		/// <summary>
		/// Set on each buy click; CoinsPurchaseSuccess credits this item when a successful result
		/// arrives.
		/// </summary>
		IAPShopItemBase LastPurchase;
		List<CoinsItem> shopItemCoinsList;
		TweenPosition[] move;
		
		public CoinViewController(UIRoot uiRoot)
		{
			m_uiRoot = uiRoot;
			viewObject = NGUITools.AddChild(m_uiRoot.gameObject,GUIManager.sharedInstance.Coin);
			сoinView = viewObject.GetComponent<CoinView>();
			shopItemCoinsList = new List<CoinsItem>();
			// Passing true also collects inactive CoinsItem children.
			shopItemCoinsList.AddRange(сoinView.coinsGrid.gameObject.GetComponentsInChildren<CoinsItem>(true));
			PurchaseManager.PurchaseResult += CoinsPurchaseSuccess;
			FillIapItemPrices();
			move = сoinView.tweenSprite.GetComponents<TweenPosition>();
			// move[0] slides the panel in from x = ShopMainController.width and move[1] slides it
			// back out to the same point, so tweenSprite needs at least two TweenPosition
			// components.
			move[0].from = new Vector3(ShopMainController.width, -124, 0);
			move[0].AddOnFinished(()=>GameInputManager.TurnOffTouch(false));
			move[1].to = new Vector3(ShopMainController.width, -124, 0);
			сoinView.gameObject.SetActive(true);
			GUIManager.nativeBack += Close;
		}
		
		void FillIapItemPrices()
		{
			Dictionary<string, IAPProduct> iapProductsDict = PurchaseManager.GetIapProductsDict();
			
			// With no store products yet, ReinitShopItem is hooked to the next manager update and
			// the store is asked to reinitialise; ReinitShopItem unhooks itself and retries,
			// hooking again if the list is still empty.
			if( iapProductsDict != null && iapProductsDict.Count > 0)
			{
				IAPProduct iapProductItem;
				
				foreach( IAPShopItemBase shopItemCoins in shopItemCoinsList)
				{
					// TryGetValue leaves iapProductItem null for an unknown id, so that item, like
					// one with an empty price, keeps its current text.
					iapProductsDict.TryGetValue( PurchaseManager.getIdNameWithBundle(shopItemCoins.InAppID), out iapProductItem);
					
					if(iapProductItem == null || string.IsNullOrEmpty(iapProductItem.price))
						continue;
					
					shopItemCoins.SetPrice( iapProductItem.price);
					
					shopItemCoins.SetDescription(iapProductItem.description);
				}
			}
			else
			{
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
		
		public void CoinsPurchaseSuccess(string id, bool result)
		{
			// Failed purchases credit nothing and play no sound.
			if(!result)
				return;
			
			SoundsManager.PlaySoundGetSomething();
			
			LastPurchase.BuyItem();
			
			UpdateTextFields();
		}
		
		private void UpdateTextFields()
		{
			сoinView.labelCoins.text = DataManager.playerState.CoinCountTotal.ToString();
			сoinView.labeWrenches.text = DataManager.playerState.KeyCount.ToString();
		}
		
		public void OnShopItemClick(GameObject sender)
		{
			SoundsManager.PlaySoundButtonClick();			
			IAPShopItemBase shopItemBase = NGUITools.FindInParents<IAPShopItemBase>(sender.transform);
			LastPurchase = shopItemBase;
			Statistics.CustomEventWithParametrs(Events.Purchase_request, new Dictionary<string, string>(1){{"Item ID",shopItemBase.InAppID}});
			PurchaseManager.purchaseItem(shopItemBase.InAppID, shopItemBase.itemPurchaseType, PurchaseMethod.NONE);
		}
		
		public override void viewWillAppear()
		{
			base.viewWillAppear();

			UpdateTextFields();

			// Only items that received a store price get an active buy button; the null check on
			// onClick keeps the handler from being added again each time the screen reappears.
			for (int i=0; i<shopItemCoinsList.Count; i++)
			{
				if(shopItemCoinsList[i].Price.Length > 0)
				{
					if(UIEventListener.Get(shopItemCoinsList[i].btnBuy.gameObject).onClick == null)
					{
						UIEventListener.Get(shopItemCoinsList[i].btnBuy.gameObject).onClick += OnShopItemClick;
						shopItemCoinsList[i].btnBuy.collider.enabled = true;
					}
				}
				else
				{
					shopItemCoinsList[i].btnBuy.collider.enabled = false;
				}
			}
			
			// Added on every appearance and removed in viewWillDisAppear, so the two must stay
			// paired.
			UIEventListener.Get(сoinView.btnHome.gameObject).onClick += onBtnHomeClick;
		}
		
		public override void viewWillDisAppear()
		{
			base.viewWillDisAppear();		
			
			// The purchase result subscription made in the constructor is dropped here, not in
			// Close.
			PurchaseManager.PurchaseResult -= CoinsPurchaseSuccess;		
			
			UIEventListener.Get(сoinView.btnHome.gameObject).onClick -= onBtnHomeClick;
		}
		
		private void onBtnHomeClick(GameObject sender)
		{
			Close();
		}
		
		void Close()
		{
			GUIManager.nativeBack -= Close;
			SoundsManager.PlaySoundButtonClick();
			// Opened from a screen other than the shop (friends, daily, game over), there is no shop
			// underneath to bring back, as in BoostersViewController.
			move[1].AddOnFinished(()=>{
						navigationController.popViewController();
						if (ShopMainController._darkness != null)
							ShopMainController._darkness.SetActive(true);
						GameInputManager.SetTouchEnabledState(true);});
			// Touch stays off until the exit tween's finish callback turns it back on after the
			// pop.
			GameInputManager.SetTouchEnabledState(false);
			сoinView.darkness.SetActive(false);
			if (ShopMainController._darkness != null)
				ShopMainController._darkness.SetActive(true);
			move[1].ResetToBeginning();
			move[1].PlayForward();
			// The shop's own tween is replayed only when the shop screen has set one up.
			if (ShopMainController._move != null && ShopMainController._move[0] != null)
			{
				ShopMainController._move[0].ResetToBeginning();
				ShopMainController._move[0].PlayForward();
			}
		}
	}
}
