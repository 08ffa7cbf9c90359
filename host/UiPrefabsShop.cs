using Runner.UI;
using UnityEngine;

namespace Host
{
    /// <summary>The shop: the menu and its sections with their rows. Every section's panel slides in from the
    /// right when it opens and out to the right when it closes; the menu's slides out to the left while a
    /// section is open.</summary>
    public static partial class UiPrefabs
    {
        static GameObject ShopMain()
        {
            return View<ShopMainView>(v =>
            {
                Slides(v.tweenSprite, -124f, -Width);
                Play(v.alpha);
            }).gameObject;
        }

        /// <summary>Coin packs, by the store ids of the Reward table.</summary>
        static GameObject Coins()
        {
            return View<CoinView>(v =>
            {
                Slides(v.tweenSprite, -124f, Width);
                foreach (string id in new[] { "coins_small", "coins_medium", "coins_large" })
                {
                    Pack<CoinsItem>(v.coinsGrid, id);
                }
            }).gameObject;
        }

        static GameObject Wrenches()
        {
            return View<WrencheView>(v =>
            {
                Slides(v.tweenSprite, -124f, Width);
                foreach (string id in new[] { "keys_small", "keys_medium", "keys_large" })
                {
                    Pack<KeysItem>(v.keysGrid, id);
                }
            }).gameObject;
        }

        /// <summary>Bundles of coins and wrenches, and the one-off double-coins purchase, whose buy button is
        /// the view's btnDoubleCoins. (The Reward table lists no product for it.)</summary>
        static GameObject Deals()
        {
            return View<DealsView>(v =>
            {
                Slides(v.tweenSprite, -124f, Width);
                Pack<DealsItem>(v.dealGrid, "deal_starter");
                Pack<DealsItem>(v.dealGrid, "deal_big");
                DoubleCoinsItem doubleCoins = Item<DoubleCoinsItem>(v, "DoubleCoinsItem", "btnBuy");
                doubleCoins.btnBuy = v.btnDoubleCoins;
                Under(doubleCoins, v.btnDoubleCoins);
                doubleCoins.InAppID = "double_coins";
                doubleCoins.itemPurchaseType = IAPShopItemBase.ItemPurchaseType.NON_CONSUMABLE;
                Hide(doubleCoins.spriteCheck);
            }).gameObject;
        }

        /// <summary>A store pack row named after its in-app id, its buy button a direct child.</summary>
        static T Pack<T>(UIGrid grid, string inAppId) where T : IAPShopItemBase
        {
            T item = Item<T>(grid, inAppId);
            item.InAppID = inAppId;
            return item;
        }

        /// <summary>Boosters, each titled with the UIName of its BonusManager.BoostList entry; the darkness
        /// shows only when the screen opens without the shop menu under it.</summary>
        static GameObject Boosters()
        {
            return View<BoostersView>(v =>
            {
                Slides(v.tweenSprite, -124f, Width);
                Play(v.alpha, v.tw_alpha_bg);
                Hide(v.darkness);
                Booster<BoosterMotoFuel>(v.grid, "MotoFuel");
                Booster<BoosterScore>(v.grid, "AdditionalScore");
                Booster<BoosterDoubleCoins>(v.grid, "DoubleCoin");
                Booster<BoosterMagicBox>(v.grid, "MagicBox", "labelItemCount");
            }).gameObject;
        }

        static void Booster<T>(UIGrid grid, string title, params string[] skip) where T : BoosterItemBase
        {
            T item = Item<T>(grid, typeof(T).Name, skip);
            item.Title = title;
            Under(item.Coins, item.labelCoinsCount);
            Under(item.Wrench, item.labelKeysCount);
            Hide(item.labelCoinsCount, item.labelKeysCount);
        }

        static GameObject Upgrades()
        {
            return View<UpgradesView>(v =>
            {
                Slides(v.tweenSprite, -124f, Width);
                Upgrade<MagnetItem>(v.Grid, "Magnet");
                Upgrade<HighJumpItem>(v.Grid, "High Jump");
                Upgrade<DoubleScoreItem>(v.Grid, "Double Score");
                Upgrade<FuelItem>(v.Grid, "Fuel");
                Upgrade<MultyBoostItem>(v.Grid, "Multi Boost");
            }).gameObject;
        }

        /// <summary>An upgrade row titled as its Boosts price rows (Title plus level), with six stars (the
        /// levels) and the max mark in place of Buy at the top level.</summary>
        static void Upgrade<T>(UIGrid grid, string title) where T : UpgradeItemBase
        {
            T item = Item<T>(grid, typeof(T).Name);
            item.Title = title;
            Stars(item.progressBar, 6);
            Under(item.goCoin, item.labelPriceCoin);
            Hide(item.spriteMaxLevel);
        }

        /// <summary>Star children in order, each a sprite that a purchase pops through its scale tween.</summary>
        static void Stars(StarProgressBar bar, int count)
        {
            for (int i = 1; i <= count; i++)
            {
                GameObject go = Child(bar, "Star" + i);
                Star star = go.AddComponent<Star>();
                star.sprite = go.AddComponent<UISprite>();
                star.tweenScale = Tween(go.AddComponent<TweenScale>());
                star.tweenScale.from = new Vector3(1.5f, 1.5f, 1f);
                star.cachedGameObject = go;
            }
        }

        /// <summary>Characters: the carousel of riders in skin order (the collection-only ones show the icon of
        /// their part), the camera that flies in with the panel, the buy button with its faces.</summary>
        static GameObject Characters()
        {
            return View<CharactersView>(v =>
            {
                Slides(v.tweenSprite, -124f, Width);
                v.playerCamera.enabled = false;
                v.CharacterCameraMove = CameraMove(v.playerCamera, new Vector3(-Width, 300f, -2000f), new Vector3(0f, 300f, -2000f));
                v.Scroll.enabled = false;
                Element(v.scrollViewPlayer, "Rider");
                Element(v.scrollViewPlayer, "Max");
                Element(v.scrollViewPlayer, "Lily");
                Element(v.scrollViewPlayer, "Carl").SpecialIcon = "Police Badge";
                Element(v.scrollViewPlayer, "Barry").SpecialIcon = "Gamepad";
                BuyFaces(v.btnBuyPlayer, v.btnBuyState, v.btnSelectState, v.btnSelectedState);
                Under(v.btnBuyPlayer.gameObject, v.btnCollectedState);
                Caption(v.btnCollectedState, "Collect");
                Under(v.btnCollectedState, v.CollcectedItemIcon);
                Hide(v.btnCollectedState, v.BlinkSprite);
                Sale(v.saleInShop);
            }, "CharacterCameraMove").gameObject;
        }

        /// <summary>Bikes: the carousel of bikes in skin order, each with the ability BikeAbility gives that skin
        /// (MaxValue is the ability's value at full progress, "#" the current value), the buy button with its
        /// faces, and the ability panel: the star bar beside the upgrade widget.</summary>
        static GameObject Bikes()
        {
            return View<BikesView>(v =>
            {
                Slides(v.tweenSprite, -124f, Width);
                v.bikeCamera.enabled = false;
                v.CharacterCameraMove = CameraMove(v.bikeCamera, new Vector3(-Width, 50f, -1600f), new Vector3(0f, 50f, -1600f));
                v.Scroll.enabled = false;
                Element(v.scrollViewBike, "Classic");
                Bike(v.scrollViewBike, "Cross", "LongHighJump", "High jump lasts # s longer", "Next: # s", 5f);
                Bike(v.scrollViewBike, "Chopper", "LongDoubleScore", "Double score lasts # s longer", "Next: # s", 5f);
                Bike(v.scrollViewBike, "Sport", "LongMagnet", "Magnet lasts # s longer", "Next: # s", 5f);
                Bike(v.scrollViewBike, "Rocket", "AdditionalCoins", "A run's coins are paid x# again", "Next: x#", 20f);
                BuyFaces(v.btnBuyBike, v.btnBuyState, v.btnSelectState, v.btnSelectedState);
                Sale(v.saleInShop);

                AbilityUpgrade upgrade = Child(v, "abilityUpgrade").AddComponent<AbilityUpgrade>();
                StarProgressBar stars = Child(upgrade, "starProgress").AddComponent<StarProgressBar>();
                stars.transform.localPosition = new Vector3(-174f, 0f, 0f);
                Stars(stars, 6);
                UIWidget widget = Child(upgrade, "BikeUpgradeWidget").AddComponent<UIWidget>();
                Set(upgrade, "starProgress", stars);
                Set(upgrade, "BikeUpgradeWidget", widget);
                Set(upgrade, "tweenPosition", Tween(stars.gameObject.AddComponent<TweenPosition>()));
                Set(upgrade, "tweenAlpha", Tween(widget.gameObject.AddComponent<TweenAlpha>()));
                Build(upgrade);
                Under(widget, v.btnUpgradeBike, Get<UILabel>(upgrade, "labelAbilityCost"), Get<UILabel>(upgrade, "labelAbilityNextLevel"));
                v.abilityUpgrade = upgrade;
                v.BikeUpgradeWidget = widget.gameObject;
            }, "CharacterCameraMove", "abilityUpgrade", "BikeUpgradeWidget").gameObject;
        }

        /// <summary>The shop camera flies in with the panel.</summary>
        static TweenPosition CameraMove(Camera camera, Vector3 from, Vector3 to)
        {
            TweenPosition move = Slide(Tween(camera.gameObject.AddComponent<TweenPosition>()), from, to);
            Play(move);
            return move;
        }

        /// <summary>A carousel entry: a tappable widget named after its Price row, its model as child 0.</summary>
        static ScrollElement Element(UIScrollViewCalvevel scroll, string name)
        {
            GameObject go = Child(scroll, name);
            go.AddComponent<UIWidget>();
            go.AddComponent<BoxCollider>();
            Child(go, "Model");
            ScrollElement element = go.AddComponent<ScrollElement>();
            element.elementName = name;
            return element;
        }

        static void Bike(UIScrollViewCalvevel scroll, string name, string ability, string description, string value, float maxValue)
        {
            Ability a = Element(scroll, name).Ability;
            a.AbilityName = ability;
            a.AbilityDiscription = description;
            a.AbilityValue = value;
            a.MaxValue = maxValue;
        }

        /// <summary>The buy button's faces for a skin not owned, owned and selected.</summary>
        static void BuyFaces(UIButtonColor button, GameObject buy, GameObject select, GameObject selected)
        {
            Under(button.gameObject, buy, select, selected);
            Caption(buy, "Buy");
            Caption(select, "Select");
            Caption(selected, "Selected");
            Hide(buy, select, selected);
        }

        /// <summary>The sale badge, shown for the skin on sale.</summary>
        static void Sale(GameObject badge)
        {
            Setup(badge.AddComponent<SaleInShop>());
            badge.SetActive(false);
        }
    }
}
