using System.Collections.Generic;
using System.Linq;
using Assets.Sources.Managers.Models;
using Xunit;

namespace Tests
{
    public class DatabaseTests
    {
        static Dictionary<string, int> RowCounts()
        {
            return new[] { "PlayerSettings", "GameSetting", "MissionsState", "MissionsStatistics", "DailyMission", "Bonuses", "Price", "Reward" }
                .ToDictionary(t => t, t => DbHelper.Connection.ExecuteScalar<int>("SELECT count(*) FROM " + t));
        }

        [Fact]
        public void MigrationsCreateAndSeedTheDatabaseOnce()
        {
            Device.NewDatabase();

            Assert.Equal("1.0", DbHelper.GetGameAndPlayerSettings("DBVersion"));
            Assert.Equal(12f, Settings.settings.gameSettings.StartSpeed);
            Assert.Equal(30f, Settings.settings.gameSettings.MaxSpeed);
            Assert.Contains(Settings.settings.RewardSettings, r => r.InAppId == "coins_small" && r.CostInCoins == 5000);
            Assert.Equal("0", DbHelper.GetGameAndPlayerSettings("k_BuyedTransportBase_1"));
            Assert.Equal(33, DbHelper.Connection.Table<MissionsStatistics>().Count(s => s.Key.EndsWith("isMissionComplete")));

            Dictionary<string, int> before = RowCounts();
            DbHelper.WasUpdate = false;
            DbHelper.InitDb(Device.Migrations());
            Assert.False(DbHelper.WasUpdate);
            Assert.Equal(before, RowCounts());
        }
    }
}
