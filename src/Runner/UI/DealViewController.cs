/*
 * Runs the deals screen. It builds the view under the UI root, gives each in-app item its store
 * price, wires the buy, video and home buttons while the screen is visible, and reacts to purchase
 * and ad results. Prices come from PurchaseManager's product dictionary; if that is empty, the
 * controller asks for a reinit and fills prices again on the next update. A buy click stores the
 * item in LastPurchase, and the later PurchaseResult callback grants that item. Handlers added in
 * viewWillAppear are removed in viewWillDisAppear. Native back pops the screen at once, while
 * Close slides the panel out first.
 */
namespace Runner.UI
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using Music;
    using InAppPurchase;
    using static Stats;
using Social.CalvevelFacebook;

    public class DealViewController : ViewControllerBase
    {
        DealsView dealView;
        /// <summary>
        /// The item whose buy button was clicked last. DealPurchaseResult grants this item whatever
        /// id the result carries, so a click must set it before a result arrives.
        /// </summary>
        IAPShopItemBase LastPurchase;

        List<IAPShopItemBase> shopItemsList;
        /// <summary>
        /// Two TweenPosition components on the slide sprite. Index 0 starts from the right edge (x
        /// = ShopMainController.width, y = -124), and index 1 ends there.
        /// </summary>
        TweenPosition[] move;
        public DealViewController(UIRoot uiRoot)
            : base()
        {
            m_uiRoot = uiRoot;
            viewObject   = NGUITools.AddChild(m_uiRoot.gameObject, GUIManager.sharedInstance.Deal);
            dealView     = viewObject.GetComponent<DealsView>();
		
            shopItemsList = new List<IAPShopItemBase>();
            // Passing true includes inactive children, so hidden items also receive prices and
            // click handlers.
            shopItemsList.AddRange(dealView.dealGrid.gameObject.GetComponentsInChildren<IAPShopItemBase>(true));
		
            FillIapItemPrices();


            move = dealView.tweenSprite.GetComponents<TweenPosition>();
            move[0].from = new Vector3(ShopMainController.width, -124f, 0f);
            move[1].to = new Vector3(ShopMainController.width, -124f, 0f);
            // Unsubscribed in Close and in viewWillBackAction, the other way this screen is popped.
            GUIManager.nativeBack += Close;
        }

        /// <summary>
        /// Only a successful result grants anything. The id argument is ignored and LastPurchase is
        /// used instead.
        /// </summary>
        public void DealPurchaseResult(string id, bool result)
        {
            if (!result)
                return;
            SoundsManager.PlaySoundGetSomething();
            LastPurchase.BuyItem();
            updateTextFields();
        }


        void updateTextFields()
        {
			dealView.labelCoins.text = DataManager.playerState.CoinCountTotal.ToString();
			dealView.labelWrenches.text = DataManager.playerState.KeyCount.ToString();
        }

        /// <summary>
        /// Detaches itself before retrying, so later manager updates do not refill prices. If
        /// products are still missing, FillIapItemPrices subscribes again.
        /// </summary>
        private void ReinitShopItem(System.ComponentModel.RefreshEventArgs e)
        {
            PurchaseManager.OnPurchaseManagerUpdate -= ReinitShopItem;
		
            FillIapItemPrices();
        }

        private void FillIapItemPrices()
        {
            Dictionary<string, IAPProduct> productsDict = PurchaseManager.GetIapProductsDict();

            // With no products loaded yet, this requests a reinit and returns; prices are filled
            // later through ReinitShopItem.
            if (productsDict == null || productsDict.Count == 0)
            {
			
                PurchaseManager.OnPurchaseManagerUpdate += ReinitShopItem;
                PurchaseManager.ReinitPurchase();
                return;
            }

            IAPShopItemBase itemBase;
            foreach (var item in shopItemsList)
            {
                itemBase = item;
			
                if (itemBase is DealsItem)
                    (itemBase as DealsItem).Init(Settings.settings.RewardSettings.Find(x => x.InAppId == itemBase.InAppID));
			
                IAPProduct product;
                // Product keys are the item id as transformed by getIdNameWithBundle.
                productsDict.TryGetValue(PurchaseManager.getIdNameWithBundle(itemBase.InAppID), out product);
                // Items with no store price keep their current price text. If that text is empty,
                // viewWillAppear leaves their buy button unclickable.
                if (product == null || String.IsNullOrEmpty(product.price))
                    continue;		
                itemBase.SetPrice(product.price);
                itemBase.SetDescription(product.description);
            }
        }

        /// <summary>
        /// Pops at once, without Close's slide-out. It also drops the native back handler so it
        /// cannot fire for a screen that is already popped.
        /// </summary>
        public override void viewWillBackAction()
        {
            GUIManager.nativeBack -= Close;
            navigationController.popViewController();
        }


        private void UpdateTextFields()
        {
			dealView.labelCoins.text = DataManager.playerState.CoinCountTotal.ToString();
			dealView.labelWrenches.text = DataManager.playerState.KeyCount.ToString();
        }

        public override void viewWillAppear()
        {
            base.viewWillAppear();
            UpdateTextFields();
		
            IAPShopItemBase itemBase;

            for(var i = 0; i < shopItemsList.Count; i++)
            {
                itemBase = shopItemsList[i];
                // Only priced items become clickable. The null check prevents adding
                // OnShopItemClick twice; viewWillDisAppear nulls these handlers so they are added
                // again on the next appear.
                if (shopItemsList[i].Price.Length > 0)
                {
                    if (UIEventListener.Get(itemBase.btnBuy.gameObject).onClick == null)
                    {
                        UIEventListener.Get(itemBase.btnBuy.gameObject).onClick += OnShopItemClick;
				
                        itemBase.btnBuy.collider.enabled = true;
                    }
                }
                else
                    itemBase.btnBuy.collider.enabled = false;
			
            }
            UIEventListener.Get(dealView.btnDoubleCoins.gameObject).onClick +=OnShopItemClick;

            Vungle.adPlayableEvent += AdAvailabilityChange;

            // The video button is enabled only if an ad is ready now; AdAvailabilityChange enables
            // it later if one becomes ready.
            if (Vungle.isAdvertAvailable())
            {
                UIEventListener.Get(dealView.btnVideoForBox.gameObject).onClick +=onVideoButtonClick;
            }
            else
            {
                dealView.btnVideoForBox.SetState(UIButtonColor.State.Disabled, true);
                dealView.btnVideoForBox.GetComponent<BoxCollider>().enabled = false;
            }

            UIEventListener.Get(dealView.btnHome.gameObject).onClick +=onBtnHomeClick;
		
            PurchaseManager.PurchaseResult += DealPurchaseResult;
            Vungle.onAdFinishedEvent += GetBox;
        }

        private void AdAvailabilityChange(bool available)
        {
            if (available)
            {
                // Removing before adding keeps repeated availability events from stacking
                // duplicate click handlers.
                UIEventListener.Get(dealView.btnVideoForBox.gameObject).onClick -=onVideoButtonClick;
                UIEventListener.Get(dealView.btnVideoForBox.gameObject).onClick +=onVideoButtonClick;
                dealView.btnVideoForBox.SetState(UIButtonColor.State.Normal, true);
                dealView.btnVideoForBox.GetComponent<BoxCollider>().enabled = true;
            }

        }

        private void VideoFinnish(bool ad_shown)
        {
            // Touch input comes back only when no ad was shown.
            if (!ad_shown)
                GameInputManager.SetTouchEnabledState(true);
        }

        private void GetBox(AdFinishedEventArgs info)
        {
            // Touch was disabled when the ad started and is restored whatever the outcome. A fully
            // watched ad pops this screen and opens the magic box screen.
            GameInputManager.SetTouchEnabledState(true);
            if (info.IsCompletedView)
            {
                viewWillBackAction();
                navigationController.pushViewController(new MagicBoxViewController(m_uiRoot, null));
            }
        }

        public override void viewWillDisAppear()
        {
            base.viewWillDisAppear();
            UIEventListener.Get(dealView.btnHome.gameObject).onClick -=onBtnHomeClick;
            PurchaseManager.PurchaseResult -= DealPurchaseResult;
            if (UIEventListener.Get(dealView.btnVideoForBox.gameObject).onClick != null)
            {
                UIEventListener.Get(dealView.btnVideoForBox.gameObject).onClick -=onVideoButtonClick;
            }
            Vungle.adPlayableEvent -= AdAvailabilityChange;
            Vungle.onAdFinishedEvent -= GetBox;

            UIEventListener.Get(dealView.btnDoubleCoins.gameObject).onClick -=OnShopItemClick;

            // Sets each buy button's handler to null, clearing every listener on it, which is what
            // viewWillAppear's null check expects.
            for (var i = 0;i < shopItemsList.Count; i++)
                UIEventListener.Get(shopItemsList[i].btnBuy.gameObject).onClick = null;
		
        }

        public void onVideoButtonClick(GameObject sender)
        {
            SoundsManager.PlaySoundButtonClick();
		
            if (Vungle.isAdvertAvailable())
            {
                Vungle.playAd(false, String.Empty, 6);
                // Touch stays off until GetBox runs when the ad finishes.
                GameInputManager.SetTouchEnabledState(false);
            }
            else
            {
                GUIManager.showPopUpMessage("\r\nThere is no available video now.\r\nTry later.");

            }
        }
		
        public void OnShopItemClick(GameObject sender)
        {
            SoundsManager.PlaySoundButtonClick();
            // The click can come from a child of the item, so the item is found by walking up
            // through the parents.
            IAPShopItemBase itemBase = NGUITools.FindInParents<IAPShopItemBase>(sender.transform);
            LastPurchase = itemBase;
            Statistics.CustomEventWithParametrs(Events.Purchase_request, new Dictionary<string, string>(1) {{"Item ID",itemBase.InAppID}} );
            PurchaseManager.purchaseItem(itemBase.InAppID,itemBase.itemPurchaseType, PurchaseMethod.NONE);
        }
		
        private void onBtnHomeClick(GameObject sender)
        {
            Close();
        }

        private void Close()
        {
            SoundsManager.PlaySoundButtonClick();
            // Removed first so the native back key cannot start a second close.
            GUIManager.nativeBack -= Close;
            // The callback is registered before PlayForward, so the screen pops, and touch
            // returns, only when the slide-out ends.
            move[1].AddOnFinished(() =>
                {
                    navigationController.popViewController();
                    ShopMainController._darkness.SetActive(true);
                    GameInputManager.SetTouchEnabledState(true);
                });

            // Touch is blocked while the tweens run.
            GameInputManager.SetTouchEnabledState(false);

            dealView.darkness.SetActive(false);
            ShopMainController._darkness.SetActive(true);
            move[1].PlayForward();
            // The shop's own tween is rewound so it plays again from its start.
            ShopMainController._move[0].ResetToBeginning();
            ShopMainController._move[0].PlayForward();
        }
    }
}
