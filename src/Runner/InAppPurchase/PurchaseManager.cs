using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Assets.Sources.Managers.Models;
using Runner.UI;
using UnityEngine;
using static Stats;

namespace Runner.InAppPurchase
{
    /// <summary>
    /// The game's side of the app store. Products are the store's listing of the Reward table's
    /// in-app ids, keyed by store id (bundle id + "." + in-app id). A shop pack bought with
    /// purchaseItem is reported through PurchaseResult and granted by the shop item; a fast purchase
    /// grants its pack's currency here and is reported through PropertyChanged ("True" or "False"),
    /// after which the asking screen spends it. The store answers purchases on a later frame.
    /// </summary>
    public static class PurchaseManager
    {
        /// <summary>
        /// The application's bundle id, the prefix of every store product id.
        /// </summary>
        const string BundleId = "com.runner.game";

        const string FirstSuccessPurchaseKey = "k_FirstSuccessPurchase";

        public static LastPurchase lastPurchase = new LastPurchase();

        /// <summary>
        /// The view or controller whose item was being bought when the purchase started.
        /// </summary>
        public static object actualItemController;

        public static event Action<string, bool> PurchaseResult;

        public static event PropertyChangedEventHandler PropertyChanged;

        public static event RefreshEventHandler OnPurchaseManagerUpdate;

        static readonly Dictionary<string, IAPProduct> iapProducts = new Dictionary<string, IAPProduct>();

        static bool productsRequested;

        /// <summary>
        /// The store's products by store id; they are asked for the first time the list is wanted.
        /// </summary>
        public static Dictionary<string, IAPProduct> GetIapProductsDict()
        {
            if (!productsRequested)
                ReinitPurchase();
            return iapProducts;
        }

        /// <summary>
        /// Asks the store again for the products of the Reward table and raises
        /// OnPurchaseManagerUpdate when it has listed them.
        /// </summary>
        public static void ReinitPurchase()
        {
            productsRequested = true;
            List<string> storeIds = DbHelper.Connection.Table<Reward>().ToList().Select(x => getIdNameWithBundle(x.InAppId)).ToList();
            BillingStore.RequestProducts(storeIds, products =>
            {
                iapProducts.Clear();
                foreach (IAPProduct product in products)
                    iapProducts[product.productId] = product;

                if (OnPurchaseManagerUpdate != null)
                    OnPurchaseManagerUpdate(new RefreshEventArgs(iapProducts));
            });
        }

        public static string getIdNameWithBundle(string id)
        {
            return BundleId + "." + id;
        }

        public static string removeBundleFromName(string name)
        {
            return name.StartsWith(BundleId + ".") ? name.Substring(BundleId.Length + 1) : name;
        }

        /// <summary>
        /// True when the store says the non-consumable with this in-app id is owned.
        /// </summary>
        public static bool isItemIdContainsInPurchased(string id)
        {
            return BillingStore.IsOwned(getIdNameWithBundle(id));
        }

        /// <summary>
        /// Buys a shop pack; the result comes as PurchaseResult(id, paid), and the pack's item grants it.
        /// </summary>
        public static void purchaseItem(string id, IAPShopItemBase.ItemPurchaseType type, PurchaseMethod method)
        {
            Action<BillingAnswer> answered = answer => OnItemAnswered(id, answer);
            if (type == IAPShopItemBase.ItemPurchaseType.NON_CONSUMABLE)
                BillingStore.PurchaseNonConsumable(getIdNameWithBundle(id), answered);
            else
                BillingStore.PurchaseConsumable(getIdNameWithBundle(id), answered);
        }

        /// <summary>
        /// Buys the pack DbHelper.GetAppropriateIdForPurchase picks for the wish. False when there is
        /// no pack to buy; otherwise the result comes later as PropertyChanged "True" (the pack's
        /// coins and wrenches granted) or "False".
        /// </summary>
        public static bool FastPurchase(WhatUserWant wish, PurchaseMethod method)
        {
            int amount;
            string id = DbHelper.GetAppropriateIdForPurchase(wish, out amount);
            if (string.IsNullOrEmpty(id))
                return false;

            SendEvent(Events.Purchase_request, id);
            BillingStore.PurchaseConsumable(getIdNameWithBundle(id), answer => OnFastPurchaseAnswered(id, answer));
            return true;
        }

        static void OnItemAnswered(string id, BillingAnswer answer)
        {
            if (answer == BillingAnswer.Paid)
                SendSuccess(Events.Success_Purchase, id);
            else
                SendEvent(answer == BillingAnswer.Cancelled ? Events.Purchase_User_Cancel : Events.Purchase_Fail, id);

            if (PurchaseResult != null)
                PurchaseResult(id, answer == BillingAnswer.Paid);
        }

        static void OnFastPurchaseAnswered(string id, BillingAnswer answer)
        {
            bool paid = answer == BillingAnswer.Paid;
            if (paid)
            {
                Reward reward = DbHelper.Connection.Table<Reward>().ToList().First(x => x.InAppId == id);
                DataManager.playerState.AddBuyedCoinCount(reward.CostInCoins);
                if (reward.CostInKeys > 0)
                    DataManager.playerState.AddBuyedKeyCount(reward.CostInKeys);
                if (reward.NoAds)
                    DbHelper.SaveNow("AllowAD", 0, DbHelper.Tables.PlayerSettings);

                SendSuccess(Events.Success_Fast_Purchase, id);
            }
            else
            {
                SendEvent(answer == BillingAnswer.Cancelled ? Events.Fast_Purchase_User_Cancel : Events.Fast_Purchase_Fail, id);
            }

            if (PropertyChanged != null)
                PropertyChanged(null, new PropertyChangedEventArgs(paid.ToString()));
        }

        /// <summary>
        /// Logs a paid purchase with its price, and the user's first one.
        /// </summary>
        static void SendSuccess(Events name, string id)
        {
            bool first = PlayerPrefs.GetInt(FirstSuccessPurchaseKey, 0) == 0;
            PlayerPrefs.SetInt(FirstSuccessPurchaseKey, 1);
            if (Statistics == null)
                return;

            IAPProduct product;
            iapProducts.TryGetValue(getIdNameWithBundle(id), out product);
            Statistics.CustomEventWithParametrsTogetherWithAppsFlyer(name, ItemParameters(id), product != null ? product.price : string.Empty);
            if (first)
                Statistics.CustomEventWithParametrs(Events.First_Success_Purchase, ItemParameters(id));
        }

        static void SendEvent(Events name, string id)
        {
            if (Statistics != null)
                Statistics.CustomEventWithParametrs(name, ItemParameters(id));
        }

        static Dictionary<string, string> ItemParameters(string id)
        {
            return new Dictionary<string, string>(1) { { "Item ID", id } };
        }
    }
}
