/*
 * Tests player data, profile loading, the save-me beat info, sales, friend score syncing and the
 * ad service, each on a fresh data folder or database made by Device. Private static state of
 * Stats, FriendsScoreBeater and SocialNetworkingManager is set through SetStatic before the code
 * under test runs. Handlers added to static events are taken off again right after the calls they
 * count.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;
using Runner.Missions;
using Runner.PersonController;
using Runner.Social.CalvevelFacebook;
using Runner.Social.FriendsBeater;
using TapjoyUnity;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>Player data, sales, the friend beat, the progress server's friend scores and the ad service.</summary>
    public class Finds25Tests
    {
        /// <summary>
        /// Writes a private static field by reflection. If no field has that name, GetField returns
        /// null and the SetValue call throws a NullReferenceException.
        /// </summary>
        static void SetStatic(Type type, string field, object value)
        {
            type.GetField(field, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, value);
        }

        [Fact]
        public void PlayerDataKeepsEachValueUnderItsOwnKeyAndAWrenchSpendInTheShopCountsOnce()
        {
            Device.NewDatabase();
            // The new state is made the shared one in DataManager before any value is set on it.
            PlayerState player = DataManager.playerState = new PlayerState();
            player.PlayerSessionCount = 7;
            DbHelper.SaveInDb();
            // The session count of 7, written and saved, must not show up under the score
            // multiplier's key, which still reads 1.
            Assert.Equal(1, player.ScoreMultipler);
            Assert.Equal(7, player.PlayerSessionCount);
            Assert.Equal(new[] { "k_BuyedPlayerSkin_0" }, player.GetAvailablePlayerSkin());

            // Counts how many times EventSpendKey is raised for one shop spend of 2 wrenches out
            // of 5. The handler is removed again before the count is checked.
            int spends = 0;
            MissionManager.MissionDelegate count = () => spends++;
            MissionManager.EventSpendKey += count;
            player.KeyCount = 5;
            Assert.True(player.DecreaseKeyCountInShop(2));
            MissionManager.EventSpendKey -= count;
            Assert.Equal(1, spends);
        }

        [Fact]
        public void APlayerProfileNeverSavedLoadsAsAnError()
        {
            // Only the data folder is made: there is no database and no saved profile, so the load
            // has nothing to read.
            Device.NewDataFolder();
            PlayerInfo info = ScriptableObject.CreateInstance<PlayerInfo>();
            Assert.False(info.LoadPlayerInfo());
            Assert.Equal(UserInfo.UserInfoState.IS_ERROR, info.InfoState);
        }

        [Fact]
        public void TheSaveMeBeatShowsNoFriendBeforeOneIsCurrentAndTheDistanceToTheOwnRecord()
        {
            Device.NewDatabase();
            DataManager.playerState = new PlayerState();
            DataManager.playerState.Prepare();
            PrizeCoins.ResetPrize();
            // A single score of 10 in the buffer and 10 m a second are written straight into
            // Stats' private fields. They give the rates that the comment below names.
            CircularBuffer<int> scores = new CircularBuffer<int>(60);
            scores.Enqueue(10);
            SetStatic(typeof(Stats), "scoreForMinuteBuffer", scores);
            SetStatic(typeof(Stats), "m_MetersPerSecond", 10f);
            GameObject social = new GameObject("Social");
            social.AddComponent<SocialNetworkingManager>().playerInfo = ScriptableObject.CreateInstance<PlayerInfo>();
            UserInfo friend = ScriptableObject.CreateInstance<UserInfo>();
            friend.SetUserScore(500);
            SetStatic(typeof(FriendsScoreBeater), "usersList", new List<UserInfo> { friend });
            // No friend is being beaten yet, so the friend with 500 points is the only candidate.
            SetStatic(typeof(FriendsScoreBeater), "currentBeatingFriend", null);

            // The friend ahead is still fading in after the run's start: the coin prize shows.
            Assert.Equal(BeatInfo.InfoType.CoinPrize, FriendsScoreBeater.GetBeatInfo().infoType);

            // The own record 1000 points ahead at 10 points and 10 m a second.
            DataManager.playerState.highScore = 1000;
            // With highScore at 1000, the player's own record becomes the target, and the distance
            // to it is shown in metres.
            BeatInfo record = FriendsScoreBeater.GetBeatInfo();
            Assert.Equal(BeatInfo.InfoType.Player, record.infoType);
            Assert.Equal("1000 m left", record.Scores);
            UnityEngine.Object.DestroyImmediate(social);
        }

        [Fact]
        public void SaleTimesReadBackAsWrittenAndTheFirstLocalSaleStartsOnARussianDevice()
        {
            CultureInfo culture = CultureInfo.CurrentCulture;
            // ru-RU writes dates in another order than the invariant culture, so both the XML
            // round trip and the sale lookup run under a culture that differs from it. The finally
            // block puts the caller's culture back for the later tests.
            CultureInfo.CurrentCulture = new CultureInfo("ru-RU");
            try
            {
                Sale sale = new Sale { StartTime = new DateTime(2030, 3, 5, 12, 30, 0), EndTime = new DateTime(2030, 3, 7, 12, 30, 0) };
                XmlSerializer xml = new XmlSerializer(typeof(Sale));
                StringWriter written = new StringWriter();
                xml.Serialize(written, sale);
                Sale read = (Sale)xml.Deserialize(new StringReader(written.ToString()));
                Assert.Equal(sale.StartTime, read.StartTime);
                Assert.Equal(sale.EndTime, read.EndTime);

                // The fresh database holds the shipped sales, and UpdateActiveSale is expected to
                // pick the one whose item is Max.
                Device.NewDatabase();
                GameObject managers = new GameObject("Managers");
                managers.AddComponent<SaleManager>().UpdateActiveSale();
                Assert.Equal("Max", Settings.activeSale.Sale.ItemName);
                UnityEngine.Object.DestroyImmediate(managers);
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void FriendScoreRequestsThatFailStillEndTheBatchAndADownloadThatFailsToMergeStaysPending()
        {
            Device.NewDatabase();
            // An empty friends list is set first, so the batch runs against a known list.
            SetStatic(typeof(SocialNetworkingManager), "friendsList", new List<UserInfo>());
            GameObject updates = new GameObject("Updates");
            UpdateManager sync = updates.AddComponent<UpdateManager>();
            int raised = 0;
            UpdateManager.FriendUpdateCallback count = () => raised++;
            UpdateManager.OnFriendScoreUpdate += count;
            sync.UpdateFriendScoreInList(new List<string> { "1", "2" });
            // A WWW request is done only from the frame after it starts, so two frames let both
            // requests finish. The end of the batch must then be raised exactly once, even though
            // the requests fail.
            Engine.Step();
            Engine.Step();
            UpdateManager.OnFriendScoreUpdate -= count;
            Assert.Equal(1, raised);

            // notSynchronized is stored as 2 before the download is merged. The JSON carries this
            // device's application id and a bike skin that the merge fails on, so the value must
            // still read 2 afterwards.
            DbHelper.SaveNow("notSynchronized", 2, DbHelper.Tables.GameSetting);
            typeof(UpdateManager).GetMethod("ProcessPlayerData", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(sync, new object[]
                { "{\"user_info\":{\"ApplicationID\":\"" + DbHelper.GetApplicationId() + "\",\"BikeSkins\":\"skinX\"}}" });
            Assert.Equal("2", DbHelper.GetGameAndPlayerSettings("notSynchronized", DbHelper.Tables.GameSetting));
            UnityEngine.Object.DestroyImmediate(updates);
        }

        [Fact]
        public void AnAdServiceStartedWhileConnectedHasItsPlacements()
        {
            Device.NewDatabase();
            // Connect is called before the component exists, so TapjoyLogic starts while already
            // connected. The one Engine.Step then runs its first frame.
            Tapjoy.Connect();
            GameObject advertising = new GameObject("Advertising");
            TapjoyLogic tapjoy = advertising.AddComponent<TapjoyLogic>();
            Engine.Step();
            Assert.True(tapjoy.BoxAdReady);
            Assert.True(tapjoy.RevivalAdReady);
            UnityEngine.Object.DestroyImmediate(advertising);
        }
    }
}
