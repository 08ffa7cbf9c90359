/*
 * Calls game code directly in the test process against a fresh device database, with no typed
 * input. Each test builds only what its rule needs: player balances, bonus amounts, GameObjects
 * carrying manager or scroll components, or sale rows. It then checks the rule's outcome. The
 * tests that create GameObjects destroy them at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Runner.UI;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>Rules issue 14's jobs rest on: the pack the not-enough-money offer picks, the magic box draw,
    /// the bike ability's upgrade cost, and the sale rotation.</summary>
    public class Jobs14RulesTests
    {
        /// <summary>
        /// Wraps the wanted count and currency in a WhatUserWant and returns the chosen pack id,
        /// with the pack's amount through the out parameter.
        /// </summary>
        static string Pick(int count, Bonus.TypeOfCurrency type, out int amount)
        {
            return DbHelper.GetAppropriateIdForPurchase(new WhatUserWant(count, type), out amount);
        }

        [Fact]
        public void TheOfferIsTheSmallestAdFreePackCoveringTheShortfallElseTheLargestPack()
        {
            // Sets the balances that the shortfalls below are measured against: 5035 coins and 20
            // wrenches.
            Device.NewDatabase();
            DataManager.playerState.CoinCountTotal = 5035;
            DataManager.playerState.KeyCount = 20;
            int amount;

            // Wanting 50 wrenches while holding 20 leaves a shortfall of 30, which keys_medium
            // covers exactly.
            Assert.Equal("keys_medium", Pick(50, Bonus.TypeOfCurrency.WRENCHES, out amount));
            Assert.Equal(30, amount);
            // 20 more wrenches: the starter deal holds exactly 20 but takes the ads away, so it is not offered.
            Assert.Equal("keys_medium", Pick(40, Bonus.TypeOfCurrency.WRENCHES, out amount));
            // A shortfall of 5 is met by the smallest pack, keys_small.
            Assert.Equal("keys_small", Pick(25, Bonus.TypeOfCurrency.WRENCHES, out amount));
            // A shortfall of 980 exceeds every pack, so the largest one, keys_large with 100, is
            // offered.
            Assert.Equal("keys_large", Pick(1000, Bonus.TypeOfCurrency.WRENCHES, out amount));
            Assert.Equal(100, amount);
            // Coin shortfalls work the same way. 10000 - 5035 = 4965 takes coins_small and 9965
            // takes coins_medium. 494965 is beyond every pack, giving coins_large with 50000.
            Assert.Equal("coins_small", Pick(10000, Bonus.TypeOfCurrency.COINS, out amount));
            Assert.Equal("coins_medium", Pick(15000, Bonus.TypeOfCurrency.COINS, out amount));
            Assert.Equal("coins_large", Pick(500000, Bonus.TypeOfCurrency.COINS, out amount));
            Assert.Equal(50000, amount);
            Assert.Equal("You don't have enough coins. Do you want to buy 15000 coins?",
                GUIManager.GetNotEngoughText(new WhatUserWant(15000, Bonus.TypeOfCurrency.COINS)));
        }

        [Fact]
        public void TheBoxDrawsByWeightsLeavesOutOpenSetsAndTheLastPartUnlocksItsCharacter()
        {
            Device.NewDatabase();
            // Police Badge at 10 counts as a finished set and is left out of the draw, while
            // Gamepad at 9 stays one part short.
            DbHelper.SaveNow("Police Badge_Amount", 10, DbHelper.Tables.Bonuses);
            DbHelper.SaveNow("Gamepad_Amount", 9, DbHelper.Tables.Bonuses);
            GameObject managers = new GameObject("Managers");
            managers.AddComponent<Stats>();
            managers.AddComponent<BonusManager>();
            Engine.Step();
            MagicBox box = BonusManager.shared.magicBox;

            // Weights of the items left in the draw. They sum to 90, so Coins should come up 30
            // times in 90, about a third of all draws.
            Dictionary<string, int> weights = new Dictionary<string, int>
            {
                { "Coins", 30 }, { "Bag Coins", 10 }, { "Wrench", 15 }, { "Bucket Wrench", 5 }, { "Jerrycan", 10 },
                { "Gamepad", 10 }, { "Score Booster", 5 }, { "Coins Booster", 5 },
            };
            Dictionary<string, int> drawn = weights.Keys.ToDictionary(k => k, k => 0);
            Dictionary<int, int> coinAmounts = new Dictionary<int, int> { { 100, 0 }, { 250, 0 }, { 500, 0 } };
            const int draws = 20000;
            // 20000 draws keep each sampled share close to its weight. Each draw must also make
            // the named item the box's current one.
            for (int i = 0; i < draws; i++)
            {
                string name = box.GetRandomItemName();
                Assert.Same(box.GetMagicBoxItem(name), box.CurrentItem);
                drawn[name]++;
                if (name == "Coins")
                {
                    // Tallies which coin amount the drawn Coins item carries.
                    coinAmounts[((СountableReward)box.CurrentItem).Cost]++;
                }
            }
            foreach (KeyValuePair<string, int> weight in weights)
            {
                // Each share must fall within 0.015 of weight/90. Wrench, at 15/90 ≈ 0.167, is
                // allowed from about 0.152 to 0.182.
                Assert.InRange(drawn[weight.Key] / (double)draws, weight.Value / 90.0 - 0.015, weight.Value / 90.0 + 0.015);
            }
            // About half of the coin draws pay 100 and about a fifth pay 500.
            Assert.InRange(coinAmounts[100] / (double)drawn["Coins"], 0.45, 0.55);
            Assert.InRange(coinAmounts[500] / (double)drawn["Coins"], 0.16, 0.24);

            int barry = Runner.PersonController.PlayerModelController.GetPlayerIndexByName("Barry");
            Assert.False(DataManager.playerState.CheckPlayerSkinAvailable(barry));
            MagicBoxItem lastPart = box.GetMagicBoxItem("Gamepad");
            // Bringing Gamepad from 9 to 10 completes its set, which unlocks Barry and records
            // that part as the newly opened character.
            lastPart.Incremet();
            Assert.True(DataManager.playerState.CheckPlayerSkinAvailable(barry));
            Assert.Same(lastPart, box.NewOpenCharacter);
            UnityEngine.Object.DestroyImmediate(managers);
        }

        [Fact]
        public void BikeUpgradeCostIsTheCeiledShareOfItsPriceRoundedToHundreds()
        {
            Device.NewDatabase();
            GameObject bikes = new GameObject("Bikes");
            UIScrollViewCalvevel scroll = new GameObject("scroll").AddComponent<UIScrollViewCalvevel>();
            scroll.transform.parent = bikes.transform;
            foreach (string name in new[] { "Classic", "Cross", "Chopper", "Sport" })
            {
                GameObject element = new GameObject(name);
                element.transform.parent = scroll.transform;
                new GameObject("Model").transform.parent = element.transform;
                element.AddComponent<ScrollElement>().elementName = name;
            }
            // The four bikes sit in child order, Classic 0, Cross 1, Chopper 2, Sport 3, and the
            // scroll starts on index 1, Cross.
            scroll.InitScroll(scroll, 1);
            AbilityUpgrade upgrade = bikes.AddComponent<AbilityUpgrade>();
            upgrade.Init(scroll);

            // Cross, 3000 coins, factor 0 meaning 4.6875%: 140.625 -> 141 -> 100; 281.25 -> 282 -> 300.
            Assert.Equal(new[] { "100", "300", "400", "600", "700", "800" }, Enumerable.Range(1, 6).Select(upgrade.GetUpgradeCost));
            // The ability's own upgrade cost equals the level 6 figure, 800.
            Assert.Equal(800, upgrade.GetAbilityUpgradeCost());
            // Switching to Sport changes the price the share is taken from.
            scroll.currentObjectIndex = 3;
            Assert.Equal("700", upgrade.GetUpgradeCost(1));
            // A factor of 5 changes the share. It is set before moving to Chopper, so both Chopper
            // figures use it.
            Settings.settings.gameSettings.UpgradeCostFactor = 5f;
            scroll.currentObjectIndex = 2;
            Assert.Equal("400", upgrade.GetUpgradeCost(1));
            Assert.Equal("1200", upgrade.GetUpgradeCost(3));
            UnityEngine.Object.DestroyImmediate(bikes);
        }

        /// <summary>
        /// Gives the active sale as item name, type of its first item and discount, so a whole sale
        /// compares in one assertion.
        /// </summary>
        static string[] Sale()
        {
            Sale sale = Settings.activeSale.Sale;
            return new[] { sale.ItemName, sale.Items[0].Type, sale.DiscountPercentage };
        }

        static void EndLocalSale()
        {
            // Moves the local sale's end into the past, so the next UpdateActiveSale treats it as
            // over.
            DbHelper.Connection.Execute("UPDATE SaleSetting SET EndTime = ? WHERE IsLocal = 1", "01/01/2020 00:00:00");
        }

        [Fact]
        public void TheLocalSaleStartsWithTheSecondRiderAlternatesBikeAndRiderAndKeepsItsDiscountWhileTheServersRunningSaleWins()
        {
            Device.NewDatabase();
            GameObject managers = new GameObject("Managers");
            SaleManager sales = managers.AddComponent<SaleManager>();

            // The first local sale is Max at 25%, lasting just under 48 hours. A second update
            // while it runs keeps it.
            sales.UpdateActiveSale();
            Assert.Equal(new[] { "Max", "Player", "25" }, Sale());
            Assert.InRange((Settings.activeSale.Sale.EndTime - DateTime.Now).TotalHours, 47.9, 48);
            sales.UpdateActiveSale();
            Assert.Equal(new[] { "Max", "Player", "25" }, Sale());

            string[][] rotation = { new[] { "Cross", "Bike", "25" }, new[] { "Lily", "Player", "25" }, new[] { "Chopper", "Bike", "25" },
                new[] { "Sport", "Bike", "25" }, new[] { "Max", "Player", "25" } };
            // Each ended sale hands over to the next one in turn, alternating bikes and riders and
            // wrapping back to Max. Each new sale holds across a second update.
            foreach (string[] next in rotation)
            {
                EndLocalSale();
                sales.UpdateActiveSale();
                Assert.Equal(next, Sale());
                sales.UpdateActiveSale();
                Assert.Equal(next, Sale());
            }
            // Raising Cross to 150000 coins lowers its local discount to 10%.
            DbHelper.Connection.Execute("UPDATE Price SET CostInCoins = 150000 WHERE ItemName = 'Cross'");
            EndLocalSale();
            sales.UpdateActiveSale();
            Assert.Equal(new[] { "Cross", "Bike", "10" }, Sale());

            // Server rows use the day-first form dd/MM/yyyy, with the start already past and the
            // end three days ahead.
            string future = DateTime.Now.AddDays(3).ToString("dd/MM/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
            DbHelper.Connection.Execute("INSERT INTO SaleSetting (ItemName, InApp, DiscountPercentage, StartTime, EndTime, IsLocal, ItemDescription) " +
                "VALUES ('Sport', '', '50', '01/01/2020 00:00:00', ?, 0, 'A fast road bike')", future);
            // A running server sale (IsLocal 0) replaces the local one. Once it ends, the local
            // Cross sale at 10% is active again.
            sales.UpdateActiveSale();
            Assert.Equal(new[] { "Sport", "Bike", "50" }, Sale());
            DbHelper.Connection.Execute("UPDATE SaleSetting SET EndTime = '01/01/2020 00:00:00' WHERE IsLocal = 0");
            sales.UpdateActiveSale();
            Assert.Equal(new[] { "Cross", "Bike", "10" }, Sale());
            UnityEngine.Object.DestroyImmediate(managers);
        }
    }
}
