/*
 * Checks the player-state, bonus-duration, coin-bag and rune-spawner rules directly on game
 * objects, without a running scene. Each test starts from NewPlayer or Device.NewDatabase, because
 * the player state sits in the static DataManager.playerState and the settings in the database,
 * and tests share both. The expected numbers are worked out from the shipped settings and traced
 * step by step below.
 */
using System.Linq;
using System.Reflection;
using Runner.PersonController;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>The rules a run rests on (issue 12), on a fresh device's shipped settings: ScorePerDistance 1,
    /// ScorePerCoin 2, bonus base 10 s (shield 18 s), 2 s per upgrade step, BaseItemBonusDuration 5,
    /// ReqCoinsStep 100, AwardPercent 10.</summary>
    public class Jobs12RulesTests
    {
        /// <summary>
        /// Gives a test a fresh database and a new player state, set as the static
        /// DataManager.playerState that the game code reads. Prepare then puts the per-run counters
        /// at zero, as the end of the first test shows.
        /// </summary>
        static PlayerState NewPlayer()
        {
            Device.NewDatabase();
            DataManager.playerState = new PlayerState();
            DataManager.playerState.Prepare();
            return DataManager.playerState;
        }

        [Fact]
        public void ScoreIsDistanceTimesScorePerDistanceTimesTheMultiplierAndCoinsCountByTheirFactors()
        {
            PlayerState player = NewPlayer();
            player.PlayerMultiplier = 3;
            player.DeltaDistance = 2;
            // The score is 2 m × 1 point × x3 = 6.
            player.IncreaseScoreByDistance();
            Assert.Equal(6f, player.CurrentScores);

            // The run's bonus adds to the level, so 3 + 5 makes PlayerMultiplier 8, and the same 2
            // m now adds 2 × 1 × 8 = 16.
            player.AdditionalMultipler = 5;
            Assert.Equal(8, player.PlayerMultiplier);
            player.IncreaseScoreByDistance();
            Assert.Equal(6f + 16f, player.CurrentScores);

            int total = player.CoinCountTotal;
            player.CoinFactor = 2;
            // With CoinFactor 2, one coin counts as 2, and each counted coin scores ScorePerCoin 2
            // at x8, adding 2 × 2 × 8 = 32.
            player.IncreaseCoinCount(1);
            Assert.Equal(2, player.CoinCount);
            Assert.Equal(6f + 16f + 2 * 2 * 8, player.CurrentScores);
            // DoubleCoins doubles again, so the next coin counts 1 × 2 × 2 = 4. The unscaled call
            // adds its 10 as given, and the lifetime total grows by the same 2 + 4 + 10 = 16.
            player.DoubleCoins = true;
            player.IncreaseCoinCount(1);
            player.IncreaseCoinCountWithoutBonusScale(10);
            Assert.Equal(2 + 4 + 10, player.CoinCount);
            Assert.Equal(total + 16, player.CoinCountTotal);

            // Prepare starts a new run, so the run's score and coins go back to 0.
            player.Prepare();
            Assert.Equal(0f, player.CurrentScores);
            Assert.Equal(0, player.CoinCount);
        }

        [Fact]
        public void BonusesLastTheBasePlusTwoSecondsAStepAndTheBikesAbilityAddsItsShareOfFiveSeconds()
        {
            PlayerState player = NewPlayer();
            // Creates the abilities component on a scene object, which the test then reaches
            // through AdditionalPossibilities.shared.
            new GameObject("Managers").AddComponent<AdditionalPossibilities>();
            Assert.Equal(10, player.DoubleScoreBoostDuration);
            Assert.Equal(18, player.ShieldBoostDuration);
            // A duration is the base plus 2 s a step: 10 + 2 × 2 = 14 for the high jump and 18 + 3
            // × 2 = 24 for the shield.
            player.HighJumpBoostProgress = 2;
            player.ShieldBoostProgress = 3;
            Assert.Equal(14, player.HighJumpBoostDuration);
            Assert.Equal(24, player.ShieldBoostDuration);

            // Cross (bike 1) lengthens the high jump by floor(5 s x its progress); a stored 0 reads as 0.4.
            player.CurrentBikeSkin = 1;
            player.LongHighJumpProgress = 0;
            AdditionalPossibilities.shared.ActivateAllAbility();
            Assert.Equal(14 + 2, player.HighJumpBoostDuration);
            // Only the high jump changes, and the magnet keeps its base 10 s.
            Assert.Equal(10, player.MagnetBoostDuration);
            // The duration follows the progress stored now, not the value at activation: floor(5 ×
            // 0.6) = 3 s gives 17.
            player.LongHighJumpProgress = 0.6f;
            Assert.Equal(14 + 3, player.HighJumpBoostDuration);

            // With the ability off, the high jump is back to 14 s.
            AdditionalPossibilities.shared.DeActivateAllAbility();
            Assert.Equal(14, player.HighJumpBoostDuration);
        }

        [Fact]
        public void CoinBagPrizesNeedAHundredCoinsMoreEachAndPayTenPercentUnscaled()
        {
            PlayerState player = NewPlayer();
            // ResetPrize starts the ladder at its first step, with 100 coins needed and 10 % of
            // that as the prize.
            PrizeCoins.ResetPrize();
            Assert.Equal(100, PrizeCoins.GetRequaredCoinsToPrizeCount());
            Assert.Equal(10, PrizeCoins.GetCoinsPrizeSize());

            player.CoinFactor = 2;
            // The prize pays 10 coins even with CoinFactor 2, so it is not scaled. A collected
            // prize raises the need by 100 and the prize to 10 % of the new need.
            PrizeCoins.SendCollectPrizeEvent();
            Assert.Equal(10, player.CoinCount);
            Assert.Equal(200, PrizeCoins.GetRequaredCoinsToPrizeCount());
            Assert.Equal(20, PrizeCoins.GetCoinsPrizeSize());

            // Losing the prize pays nothing but still moves the ladder on a step, to 300 and 30.
            PrizeCoins.SendLosePrizeEvent();
            Assert.Equal(10, player.CoinCount);
            Assert.Equal(300, PrizeCoins.GetRequaredCoinsToPrizeCount());
            Assert.Equal(30, PrizeCoins.GetCoinsPrizeSize());

            PrizeCoins.ResetPrize();
            Assert.Equal(100, PrizeCoins.GetRequaredCoinsToPrizeCount());
        }

        [Fact]
        public void ASpawnerPicksOnlyARuneNotOnTheRoadAndNoneOnceAllAre()
        {
            Device.NewDatabase();
            BonusManager bonuses = new GameObject("Bonuses").AddComponent<BonusManager>();
            RuneObject[] runes = new[] { "Key", "Box" }.Select(name =>
            {
                RuneObject rune = new GameObject(name).AddComponent<RuneObject>();
                // Both runes get the same chance of 100, so the result turns on which runes are
                // already active.
                rune.occurancePersent = 100;
                return rune;
            }).ToArray();
            // GetRandomItem is private, so it is called by reflection with the rune array as its
            // one argument.
            MethodInfo pick = typeof(BonusSpawner).GetMethod("GetRandomItem", BindingFlags.Instance | BindingFlags.NonPublic);
            BonusSpawner spawner = new GameObject("BonusSpawner").AddComponent<BonusSpawner>();
            // Key counts as already on the road.
            bonuses.ActiveRuneObjects.Add("Key");

            // Box is the only rune not on the road. Picking it sets TakeBox and appends its name
            // to the active list after Key.
            Assert.Same(runes[1], pick.Invoke(spawner, new object[] { runes }));
            Assert.True(bonuses.TakeBox);
            Assert.Equal(new[] { "Key", "Box" }, bonuses.ActiveRuneObjects);
            // With both runes active, the pick gives null.
            Assert.Null(pick.Invoke(spawner, new object[] { runes }));
        }
    }
}
