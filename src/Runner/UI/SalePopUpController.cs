/*
 * Shows a coin sale for one bike or character skin and sells it. The constructor instantiates the
 * SalePopUp prefab and calls InitSale, which refreshes the active sale and fills in the countdown
 * and the old and discounted prices. InitSale also turns on the matching preview model, kept in
 * _activeObject. The Buy button checks the player's coins before calling Buy, which deducts the
 * discounted price and grants every item listed in the sale. The close and done buttons play the
 * popup tweens backwards and pop the controller once the scale tween ends.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Runner.Missions;
using System;
using Runner.InAppPurchase;
using Runner.Music;
using Runner.PersonController;
using static Stats;


namespace Runner.UI
{
	public class SalePopUpController : ViewControllerBase
	{
	    private SalePopUpView _salePopUpView;
	    private Sale _currentSale;
	    /// <summary>
	    /// Discounted price in coins, set by InitSale and charged by Buy.
	    /// </summary>
	    private int _cost;
	    private String _itemName;
        private GameObject _activeObject;
	    /// <summary>
	    /// One-based skin index from GetskinIndexByName, so index 2 reads Bikes[1] or
	    /// Characters[1]; Buy unlocks this index.
	    /// </summary>
	    private int _itemIndex = 0;

	    public SalePopUpController(UIRoot uiRoot)
		{
			m_uiRoot = uiRoot;
		    viewObject = NGUITools.AddChild(m_uiRoot.gameObject, GUIManager.sharedInstance.SalePopUp);
            _salePopUpView = viewObject.GetComponent<SalePopUpView>();
            _salePopUpView.Timer.text = string.Empty;
		    InitSale();
		}

        public void Close()
        {
            _salePopUpView.tw_scale.AddOnFinished(() =>
            {
                _salePopUpView.tw_scale.onFinished.Clear();
                viewWillBackAction();
            });
            _salePopUpView.tw_alpha.PlayReverse();
            _salePopUpView.tw_scale.PlayReverse();
            _salePopUpView.tw_bg_alpha.PlayReverse();
        }

        private void InitSale()
        {
            SaleManager.Share.UpdateActiveSale();
            _currentSale = Settings.activeSale.Sale;
            // More than 24 hours left shows whole days, e.g. 30 hours gives Days 1 and "1 day
            // left" and 84 hours gives "3 days left"; otherwise the view counts down every second.
            var hoursLeft = (_currentSale.EndTime - DateTime.Now).TotalHours;
            var day = (_currentSale.EndTime - DateTime.Now).Days;
            if (hoursLeft > 24)
            {
                _salePopUpView.Timer.text = day + (day > 1 ? " days " : " day ") +"left";
            }
            else
            {
                _salePopUpView.StartUpdateTimer();
            }
            _salePopUpView.Title.text = _currentSale.ItemName;
            // Only the first Bike or Player item sets the price and preview; with neither, the
            // method returns here and the remaining fields keep their defaults.
            var item = _currentSale.Items.FirstOrDefault(x => x.Type == "Bike" || x.Type == "Player");

            if (item == null)
            {
                return;
            }

            if (item.Type == "Bike")
            {
                _salePopUpView.OldCost.text = Settings.settings.coinsPurchaseSettings.Bikes.FirstOrDefault(x => x.Name == item.Name).CostInCoins.ToString();
                _salePopUpView.SubTitle.text = _currentSale.ItemDescription;
                // The discount is a string parsed as a float percentage and the product is
                // truncated, e.g. 999 coins at "25" gives 999 * 0.75 = 749.25, charged as 749.
                _cost = (int)(Settings.settings.coinsPurchaseSettings.Bikes.FirstOrDefault(x => x.Name == item.Name).CostInCoins * (1 - (float.Parse(_currentSale.DiscountPercentage)/100)));
                _itemName = item.Name;
                _salePopUpView.BtnText.text = _cost.ToString();
                _itemIndex = Settings.activeSale.GetskinIndexByName(item.Name, item.Type);
                _activeObject = _salePopUpView.Bikes[_itemIndex - 1].gameObject;
                _activeObject.SetActive(true);
            }
            else
            {
                // The player branch mirrors the bike one but leaves SubTitle unchanged.
                _salePopUpView.OldCost.text = Settings.settings.coinsPurchaseSettings.Players.FirstOrDefault(x => x.Name == item.Name).CostInCoins.ToString();
                _cost = (int)(Settings.settings.coinsPurchaseSettings.Players.FirstOrDefault(x => x.Name == item.Name).CostInCoins * (1 - (float.Parse(_currentSale.DiscountPercentage) / 100)));
                _salePopUpView.BtnText.text = _cost.ToString();
                _itemName = item.Name;
                _itemIndex = Settings.activeSale.GetskinIndexByName(item.Name, item.Type);
                _activeObject = _salePopUpView.Characters[_itemIndex - 1].gameObject;
                _activeObject.SetActive(true);
            }
        }

	    public override void viewWillBackAction()
        {
            navigationController.popViewController();
        }

        public override void viewWillAppear()
        {
            base.viewWillAppear();
            // Re-activates the preview each time the popup appears, since a refused purchase check
            // hides it.
            _activeObject.SetActive(true);
            UIEventListener.Get(_salePopUpView.btnClose.gameObject).onClick += OnBtnClose;
            UIEventListener.Get(_salePopUpView.btnBuy.gameObject).onClick += OnBtnBuy;
            UIEventListener.Get(_salePopUpView.btnDone.gameObject).onClick += OnBtnClose;
        }

        public override void viewWillDisAppear()
        {
            base.viewWillDisAppear();
            QueueManager.IngoreUpdateAfterClosePopUp = true;
            UIEventListener.Get(_salePopUpView.btnClose.gameObject).onClick -= OnBtnClose;
            UIEventListener.Get(_salePopUpView.btnBuy.gameObject).onClick -= OnBtnBuy;
            UIEventListener.Get(_salePopUpView.btnDone.gameObject).onClick -= OnBtnClose;
        }

        /// <summary>
        /// Shrinks the preview to zero over 0.45 seconds by adding a fresh TweenScale to it, which
        /// runs alongside the popup's own reversed tweens in Close; each click adds another
        /// component.
        /// </summary>
        private void OnBtnClose(GameObject sender)
        {
            var shrinkTween = _activeObject.AddComponent<TweenScale>();
            shrinkTween.from = _activeObject.transform.localScale;
            shrinkTween.to = new Vector3(0.0f, 0.0f, 0.0f);
            shrinkTween.duration = 0.45f;
            shrinkTween.PlayForward();
            SoundsManager.PlaySoundButtonClick();
            Close();
        }

        private void OnBtnBuy(GameObject sender)
        {
            // Registers the sale purchase with PurchaseManager and subscribes PropertyChanged,
            // which removes itself on its first call, so it handles a single notification.
            PurchaseManager.lastPurchase.itemType = PurchaseItemType.SALE;
            PurchaseManager.actualItemController = this;
            PurchaseManager.PropertyChanged += PropertyChanged;

            WhatUserWant newBindParameters;
            newBindParameters = new WhatUserWant();
            WhatUserWant bindParameters = newBindParameters;

            // The request asks for the discounted price in coins; if CanDecrease refuses it, the
            // preview is hidden and nothing is bought.
            bindParameters.Count = _cost;
            newBindParameters = bindParameters;

            if (!DataManager.playerState.CanDecrease(newBindParameters))
            {
                _activeObject.SetActive(false);
                return;
            }
            Buy();
        }

        void PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            PurchaseManager.PropertyChanged -= PropertyChanged;
        }

        /// <summary>
        /// Swaps the buy button for the done button and hides the old-price container before
        /// charging _cost coins and granting each sale item in turn.
        /// </summary>
        public void Buy()
        {
            _salePopUpView.btnBuy.gameObject.SetActive(false);
            _salePopUpView.btnDone.gameObject.SetActive(true);
            _salePopUpView.OldCost.gameObject.transform.parent.gameObject.SetActive(false);
            SoundsManager.PlaySoundGetSomething();

            DataManager.playerState.DecreaseCoinCountInShop(_cost);

            foreach(var item in Settings.activeSale.Sale.Items)
            {
                if (item.Type == "Player")
                {
                    // Unlocks the skin at _itemIndex, which InitSale took from the first Bike or
                    // Player item, not from this item.
                    DataManager.playerState.SetPlayerSkinAvailable(_itemIndex, true);
                    var count = PlayerModelController.GetPlayerSkinCount() - 1;
                    var buy = DataManager.playerState.GetCountBuyedPlayerSkin();
                    // The all-opened event fires when the bought count equals the skin count minus
                    // one, e.g. 4 bought of 5.
                    if (count == buy)
                    {
                        Stats.Statistics.CustomEvent(Events.AllPlayersAreOpened);
                    }
                    MissionManager.CallEvent(MissionManager.EventBuyNPlayerSkin);
                    Stats.Statistics.CustomEventWithParametrs(Events.Buy_Player_from_sale, new Dictionary<string, string> { { "Player name", _itemName } });
                }
                else if (item.Type == "Bike")
                {
                    DataManager.playerState.SetBikeSkinAvailable(_itemIndex, true);
                    var count = PlayerModelController.GetBikeSkinCount() - 1;
                    var buy = DataManager.playerState.GetCountBuyedBikeSkin();
                    if (count == buy)
                    {
                        Stats.Statistics.CustomEvent(Events.AllBikesAreOpened);
                    }
                    MissionManager.CallEvent(MissionManager.EventBuyNBikeSkin);
                    Stats.Statistics.CustomEventWithParametrs(Events.Buy_Bike_from_sale, new Dictionary<string, string> { { "Bike name", _itemName } });
                }
                else if (item.Type == "Coins")
                {
                    // For Coins and Keys the item name holds the amount, e.g. "500" adds 500
                    // coins.
                    DataManager.playerState.AddBuyedCoinCount(Int32.Parse(item.Name));
                }
                else if (item.Type == "Keys")
                {
                    DataManager.playerState.AddBuyedKeyCount(Int32.Parse(item.Name));
                }
            }
        }
	}
}
