/*
 * Runs the bike shop screen: selecting, buying and upgrading the bike centred in the scroll view.
 * EnableView and DisableView add and remove the same scroll and button handlers, so they must be
 * called alternately to avoid duplicate handlers. The buy button either selects an owned bike, or
 * records the bike in PurchaseManager.lastPurchase, prices it with FormPurchase and calls Buy if
 * the player can pay. An upgrade charges the price AbilityUpgrade last computed and then lets it
 * improve the ability. Both the buy and upgrade paths refresh the currency labels afterwards.
 */
using System;
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using Runner.InAppPurchase;
using Runner.Missions;
using Runner.Music;
using static Stats;

namespace Runner.UI
{
    public class BikesView : MonoBehaviour
    {
        public UIButtonColor btnHome;
        public UIButtonColor btnUpCoins;
        public UILabel labelCoins;
        public UILabel progressValue;
        public UIButtonColor btnUpWrenches;
        public UILabel labelWrenches;
        public GameObject saleInShop;

        public UIScrollViewCalvevel scrollViewBike;
        
        public Camera bikeCamera;

        public UIButtonColor btnBuyBike;
        public UIButtonColor btnUpgradeBike;
        public GameObject btnBuyState;
        public GameObject btnSelectState;
        public GameObject btnSelectedState;

        public GameObject BikeUpgradeWidget;

        public TweenPosition CharacterCameraMove;
        public GameObject darkness;
        public UICarosel Scroll;
        public GameObject tweenSprite;

        public WhatUserWant BikeWish;

        public AbilityUpgrade abilityUpgrade;

        private void Awake()
        {
            // This restarts the first TweenPosition on tweenSprite from its beginning each time
            // this object wakes.
            tweenSprite.GetComponents<TweenPosition>()[0].ResetToBeginning();
            tweenSprite.GetComponents<TweenPosition>()[0].PlayForward();
        }

        public void EnableView()
        {
            scrollViewBike.EnableScroll();
            scrollViewBike.onElementChange += OnBikeChange; 

            UIEventListener.Get(btnBuyBike.gameObject).onClick += onBtnBuyBike;
            UIEventListener.Get(btnUpgradeBike.gameObject).onClick += onBtnUpgradeBike;
            
            // This sets the initial button state and ability panel for the bike shown when the
            // view opens.
            UpdateBikeBtnBuyState();
            
            abilityUpgrade.UpdateDisplayBikeAbilityProgress();
        }

        public void DisableView()
        {
            UIEventListener.Get(btnBuyBike.gameObject).onClick -= onBtnBuyBike;
            UIEventListener.Get(btnUpgradeBike.gameObject).onClick -= onBtnUpgradeBike;

            scrollViewBike.onElementChange -= OnBikeChange;
            scrollViewBike.DisableScroll();
        }
        
        #region Button's handler
        private void onBtnUpgradeBike(GameObject sender)
        {
            SoundsManager.PlaySoundButtonClick();
            WhatUserWant needMony = new WhatUserWant();
            // The cost is read before UpgradeAbility, which recomputes _upgradeCost for the
            // following level, so the player is charged the price that was displayed.
            needMony.Count = abilityUpgrade.GetAbilityUpgradeCost();

            // Without enough money, nothing happens beyond the click sound.
            bool isHasEnoughMoney = DataManager.playerState.CanDecrease(needMony);
            if (isHasEnoughMoney)
            {
                SoundsManager.PlaySoundGetSomething();
                DataManager.playerState.DecreaseCoinCountInShop(needMony.Count);

                abilityUpgrade.UpgradeAbility();
                UpdateTextFields();
            }
        }

        #endregion        

        #region Bike upgrade
        private void OnBikeChange()
        {
            abilityUpgrade.UpdateDisplayBikeAbilityProgress();

            UpdateBikeBtnBuyState();
        }

        /// <summary>
        /// Exactly one of the three button states is active: selected, select (owned) or buy.
        /// </summary>
        private void UpdateBikeBtnBuyState()
        {
            // If current bike selected
            if (DataManager.playerState.CurrentBikeSkin == scrollViewBike.currentObjectIndex)
            {
                btnBuyState.SetActive(false);
                btnSelectState.SetActive(false);
                btnSelectedState.SetActive(true);
            }
            // If bike already buyed
            else if (DataManager.playerState.CheckBikeSkinAvailable(scrollViewBike.currentObjectIndex))
            {
                btnBuyState.SetActive(false);
                btnSelectState.SetActive(true);
                btnSelectedState.SetActive(false);
            }
            // Bike not buyed
            else
            {
                btnBuyState.SetActive(true);
                btnSelectState.SetActive(false);
                btnSelectedState.SetActive(false);
            }
        }

        #endregion 
        public void FormPurchase()//What User Must Wish
        {
            BikeWish = new WhatUserWant();
            // The bike is looked up by the element name; the first matching entry in the settings
            // list is used.
            Bike purchaseItem = Settings.settings.coinsPurchaseSettings.Bikes.Find(x => x.Name == scrollViewBike.GetCurrentElementName());
            if (purchaseItem.Name == Settings.activeSale.Sale.ItemName 
                && !Settings.activeSale.SaleItemWasBought())
            {
                // The sale price is CostInCoins × (1 − DiscountPercentage / 100), truncated by the
                // int cast, so a 10000-coin bike at "25" costs 7500. This applies only while the
                // sale item is this bike and has not been bought.
                BikeWish.Count = (int)(Settings.settings.coinsPurchaseSettings.Bikes.Where(x => x.Name == purchaseItem.Name).FirstOrDefault().CostInCoins * (1 - (float.Parse(Settings.activeSale.Sale.DiscountPercentage) / 100)));
                BikeWish.Type = Bonus.TypeOfCurrency.COINS;
                saleInShop.SetActive(true);
            }
            else
            {
                saleInShop.SetActive(false);
                // Without a sale, the first non-zero price wins in the order keys, coins,
                // collection; for example, CostInKeys 0 and CostInCoins 5000 gives a price of 5000
                // coins.
                if (purchaseItem.CostInKeys != 0)
                {
                    BikeWish.Count = purchaseItem.CostInKeys;
                    BikeWish.Type = Bonus.TypeOfCurrency.WRENCHES;
                }

                else if (purchaseItem.CostInCoins != 0)
                {
                    BikeWish.Count = purchaseItem.CostInCoins;
                    BikeWish.Type = Bonus.TypeOfCurrency.COINS;
                }
                else
                {
                    BikeWish.Type = Bonus.TypeOfCurrency.COLLECT;
                    BikeWish.Count = purchaseItem.CostInCollection;
                }
            }
        }
        private void onBtnBuyBike(GameObject sender)
        {
            SoundsManager.PlaySoundButtonClick();
            // Pressing the button on the already selected bike does nothing beyond the click
            // sound.
            if (DataManager.playerState.CurrentBikeSkin != scrollViewBike.currentObjectIndex)
            {
                if (DataManager.playerState.CheckBikeSkinAvailable(scrollViewBike.currentObjectIndex))
                {
                    DataManager.playerState.CurrentBikeSkin = scrollViewBike.currentObjectIndex;
                    UpdateBikeBtnBuyState();

                    // Send select bike statistic 
                    var curBikeName = scrollViewBike.GetCurrentElementName();
                    Statistics.CustomEventWithParametrs(Events.BikeSelect, new Dictionary<string, string> { { "Name", curBikeName } });
                }
                else
                {
                    // This records the bike's index and type for Buy, which reads the index from
                    // PurchaseManager.lastPurchase rather than from the scroll view.
                    PurchaseManager.actualItemController = this;
                    PurchaseManager.lastPurchase.Index = scrollViewBike.currentObjectIndex;
                    PurchaseManager.lastPurchase.itemType = PurchaseItemType.BIKE;
                    FormPurchase();
                    // FormPurchase must fill BikeWish before this check and before Buy, since both
                    // use its type and count.
                    if (DataManager.playerState.CanDecrease(BikeWish))
                    {
                        Buy();
                        // Send buy bike statistic
                        var curBikeName = scrollViewBike.GetCurrentElementName();
                        Statistics.CustomEventWithParametrs(Events.Buy_Bike, new Dictionary<string, string> { { "Bike name", curBikeName } });
                    }
                }
            }
        }
        public void Buy()
        {
            SoundsManager.PlaySoundGetSomething();
            // The skin is unlocked and selected before charging, and BikeWish must already hold
            // the price from FormPurchase.
            DataManager.playerState.SetBikeSkinAvailable(PurchaseManager.lastPurchase.Index, true);
            DataManager.playerState.CurrentBikeSkin = PurchaseManager.lastPurchase.Index;

            // Wrench prices come out of the key count; any other type is taken from coins.
            if (BikeWish.Type == Bonus.TypeOfCurrency.WRENCHES){
                DataManager.playerState.DecreaseKeyCountInShop(BikeWish.Count);
            }else{
                DataManager.playerState.DecreaseCoinCountInShop(BikeWish.Count);
            }
            
            // The event fires when the bought count reaches the skin count minus one: with 6
            // skins, it fires once 5 are bought.
            var totalBikeSkinCount = (PersonController.PlayerModelController.GetBikeSkinCount() - 1);
            var playerHasOpenedBikeSkin = DataManager.playerState.GetCountBuyedBikeSkin();
            
            if(totalBikeSkinCount == playerHasOpenedBikeSkin)
            {
                Statistics.CustomEvent(Events.AllBikesAreOpened);
            }
			Missions.MissionManager.CallEvent (Missions.MissionManager.EventBuyNBikeSkin);
            var purchaseItem = Settings.settings.coinsPurchaseSettings.Bikes.Find(x => x.Name == scrollViewBike.GetCurrentElementName());
            
            // This hides the sale badge once the sale bike counts as bought.
            if (purchaseItem.Name == Settings.activeSale.Sale.ItemName)
            {
                if (Settings.activeSale.SaleItemWasBought())
                {
                    saleInShop.SetActive(false);
                }
            }
            
            // This starts the upgrade panel's open-bike tween for the newly bought bike.
            abilityUpgrade.OpenBuyedBike();
            UpdateBikeBtnBuyState();
            UpdateTextFields();
        }
        public void UpdateTextFields()
        {
            labelCoins.text = DataManager.playerState.CoinCountTotal.ToString();
            labelWrenches.text = DataManager.playerState.KeyCount.ToString();
        }
    }
}
