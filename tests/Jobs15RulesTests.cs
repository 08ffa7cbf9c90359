/*
 * Drives game internals directly without a running start. Private methods are reached by
 * reflection, and the static friend lists are set, then cleared in finally blocks. Each test
 * begins from a fresh database made by Device.NewDatabase. The tests cover taking in a downloaded
 * save, reading avatars from the device cache, the invite cooldown read from stored rows, and
 * keeping a friend's server score for the next start.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using Assets.Sources.Managers.Models;
using Runner.Social.CalvevelFacebook;
using Runner.UI;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>Rules issue 15's jobs rest on: how a downloaded save is taken in, the avatar cache a start while
    /// logged in reads, and when a friend may be invited again.</summary>
    public class Jobs15RulesTests
    {
        /// <summary>
        /// Finds a non-public instance method by name and calls it; a wrong name makes GetMethod
        /// return null and the call throw, and an exception from the method itself arrives wrapped
        /// in TargetInvocationException.
        /// </summary>
        static object Invoke(object target, string method, params object[] args)
        {
            return target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(target, args);
        }

        static UserInfo Friend(string name, string lastName)
        {
            UserInfo friend = ScriptableObject.CreateInstance<UserInfo>();
            friend.UserName = name;
            friend.UserLastName = lastName;
            // The image name is also the avatar's cache file name, so the avatar test writes its
            // file as player_Maria.
            friend.ImageName = "player_" + name;
            return friend;
        }

        [Fact]
        public void ADownloadedSaveOfThisDeviceIsMergedKeepingLocalSkinsAndOneOfAnotherDeviceWaitsForTheChoice()
        {
            Device.NewDatabase();
            DataManager.playerState.CoinCountTotal = 1285;
            DataManager.playerState.highScore = 300;
            DataManager.playerState.SetPlayerSkinAvailable(1, true);
            DbHelper.SaveInDb();
            // The server's copy: another device's settings, with bike 2 but not player 1, 9000 coins, record 50.
            List<PlayerSettings> server = DbHelper.Connection.Table<PlayerSettings>().ToList();
            // Each changed key differs from the local value, so the assertions show which side
            // won: more coins, a lower record, an extra bike and a withdrawn player skin.
            Dictionary<string, string> changes = new Dictionary<string, string>
            {
                { "k_PlayerCoins", "9000" }, { "k_highScore", "50" }, { "k_BuyedTransportBase_2", "1" }, { "k_BuyedPlayerSkin_1", "0" },
            };
            server.Where(row => changes.ContainsKey(row.Key)).ToList().ForEach(row => row.Value = changes[row.Key]);
            StringWriter xml = new StringWriter();
            new XmlSerializer(typeof(List<PlayerSettings>)).Serialize(xml, server);
            // Replies differ only in ApplicationID, which decides whether the save counts as this
            // device's own.
            Func<string, string> reply = applicationId => System.Text.Json.JsonSerializer.Serialize(new Dictionary<string, object>
            {
                { "user_info", new Dictionary<string, string>
                    {
                        { "ApplicationID", applicationId }, { "PlayerSettings", xml.ToString() }, { "k_highScore", "50" },
                        { "BikeSkins", "k_BuyedTransportBase_0,k_BuyedTransportBase_2" }, { "PlayerSkins", "k_BuyedPlayerSkin_0" },
                    }
                },
                { "fbid", "100000000000001" },
            });
            UpdateManager sync = new GameObject("UpdateManager").AddComponent<UpdateManager>();

            // The flag is cleared before each call so the assertion after it reflects that call
            // alone.
            LoadScreenLogic.ShowSettingsPopUp = false;
            Invoke(sync, "ProcessPlayerData", reply("1234567"));
            Assert.True(LoadScreenLogic.ShowSettingsPopUp);
            // With an id other than the device's, the choice pop-up is raised and nothing is
            // merged: coins stay 1285 and bike 2 stays locked.
            Assert.Equal(1285, DataManager.playerState.CoinCountTotal);
            Assert.False(DataManager.playerState.CheckBikeSkinAvailable(2));

            // After "load it" (pending download, 2) the copy is this device's own.
            LoadScreenLogic.ShowSettingsPopUp = false;
            // Records a pending download with the value 2, as answering "load it" does.
            DbHelper.SaveNow("notSynchronized", 2, DbHelper.Tables.GameSetting);
            Invoke(sync, "ProcessPlayerData", reply(DbHelper.GetApplicationId()));
            Assert.False(LoadScreenLogic.ShowSettingsPopUp);
            // Coins and bikes now come from the server (9000, bike 2), yet the local record of 300
            // outlasts the server's 50, player skin 1 stays unlocked, and the pending marker ends
            // at 0.
            Assert.Equal(9000, DataManager.playerState.CoinCountTotal);
            Assert.Equal(300, DataManager.playerState.highScore);
            Assert.True(DataManager.playerState.CheckBikeSkinAvailable(2));
            Assert.True(DataManager.playerState.CheckPlayerSkinAvailable(1));
            Assert.Equal("0", DbHelper.GetGameAndPlayerSettings("notSynchronized", DbHelper.Tables.GameSetting));
        }

        [Fact]
        public void AnAvatarCachedOnTheDeviceIsReadyWithoutADownloadAndAMissingOneIsAnError()
        {
            string data = Device.NewDatabase();
            SocialNetworkingManager social = new GameObject("Social").AddComponent<SocialNetworkingManager>();
            UserInfo cached = Friend("Maria", "Lopez");
            UserInfo missing = Friend("John", "Smith");
            // Only Maria gets a cached file under socialData/avatar, copied from a sample picture;
            // John's stays absent.
            Directory.CreateDirectory(Path.Combine(data, "socialData", "avatar"));
            File.WriteAllBytes(Path.Combine(data, "socialData", "avatar", cached.ImageName), File.ReadAllBytes(
                Path.Combine(AppContext.BaseDirectory, "Facebook", "graph", "100000000000002", "picture")));

            Invoke(social, "LoadImageFromCache", cached);
            Invoke(social, "LoadImageFromCache", missing);

            // A cache hit is ready with a texture at once, with no download, while a miss ends in
            // the error state.
            Assert.Equal(UserInfo.UserInfoState.IS_READY, cached.ImageState);
            Assert.NotNull(cached.avatarTexture);
            Assert.Equal(UserInfo.UserInfoState.IS_ERROR, missing.ImageState);
        }

        [Fact]
        public void AnInviteRecordedOnAnEarlierStartHidesTheFriendFor25WholeDays()
        {
            Device.NewDatabase();
            // The field is static, so the list is shared by every SocialNetworkingManager and is
            // cleared in the finally block.
            FieldInfo invitable = typeof(SocialNetworkingManager).GetField("invitableFriendsList", BindingFlags.Static | BindingFlags.NonPublic);
            UserInfo peter = Friend("Peter", "Brown"), olga = Friend("Olga", ""), mary = Friend("Mary", "Ann");
            invitable.SetValue(null, new List<UserInfo> { peter, olga, mary });
            // The login uses an empty callback; the finally block logs out so the session does not
            // carry into other tests.
            FB.Login("user_friends", result => { });
            try
            {
                // Rows as a start of the app wrote them: the friend's full name and the local time of the invite.
                const string invite = "INSERT INTO InvitableFriendsList (Key, Value) VALUES (?, ?)";
                // Keys join the first and last name with nothing between, so Olga's empty last
                // name leaves just Olga. Peter, invited 25 days 23 hours ago, is still hidden;
                // Olga, at 26 days and a minute, is not; Mary has no row.
                DbHelper.Connection.Execute(invite, "PeterBrown", DateTime.Now.AddDays(-25).AddHours(-23).ToString());
                DbHelper.Connection.Execute(invite, "Olga", DateTime.Now.AddDays(-26).AddMinutes(-1).ToString());
                // The controller is made without running any constructor or field initialiser.
                SaveMeViewController saveMe = (SaveMeViewController)RuntimeHelpers.GetUninitializedObject(typeof(SaveMeViewController));

                // The result keeps the list order with only Peter removed.
                Assert.Equal(new[] { olga, mary }, (List<UserInfo>)Invoke(saveMe, "CheckFriendsForInvite"));
            }
            finally
            {
                FB.Logout();
                invitable.SetValue(null, null);
            }
        }

        [Fact]
        public void AFriendsScoreFromTheServerIsKeptForTheNextStartWithTheFriendsOnly()
        {
            string data = Device.NewDatabase();
            Directory.CreateDirectory(Path.Combine(data, "socialData"));
            DataManager.playerState.highScore = 106;
            SocialNetworkingManager social = new GameObject("Social").AddComponent<SocialNetworkingManager>();
            PlayerInfo me = ScriptableObject.CreateInstance<PlayerInfo>();
            me.Init("Alex", "Carter", "100000000000001", "");
            UserInfo maria = ScriptableObject.CreateInstance<UserInfo>(), peter = ScriptableObject.CreateInstance<UserInfo>();
            maria.Init("Maria", "Lopez", "100000000000002", "");
            peter.Init("Peter", "Brown", "200000000000001", "");
            // Peter sits only in the invitable list, with score -1.
            peter.SetUserScore(-1);
            social.playerInfo = me;
            FieldInfo friends = typeof(SocialNetworkingManager).GetField("friendsList", BindingFlags.Static | BindingFlags.NonPublic);
            FieldInfo invitable = typeof(SocialNetworkingManager).GetField("invitableFriendsList", BindingFlags.Static | BindingFlags.NonPublic);
            friends.SetValue(null, new List<UserInfo> { maria });
            invitable.SetValue(null, new List<UserInfo> { peter });
            UpdateManager sync = new GameObject("UpdateManager").AddComponent<UpdateManager>();
            // The private request count is set to 1, matching the single reply fed in below.
            typeof(UpdateManager).GetField("requestedFriendCount", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(sync, 1);
            try
            {
                Invoke(sync, "UpdateFriendScore", "{\"user_info\":{\"k_highScore\":\"120\"},\"fbid\":\"100000000000002\"}");

                Assert.Equal(120, maria.GetUserScore());
                List<UserInfo> saved = DbHelper.LoadFriends();
                // Only Maria is stored, with her new score; neither the player's own entry nor the
                // invitable Peter is saved.
                Assert.Equal(new[] { "Maria 120" }, saved.Select(f => f.UserName + " " + f.GetUserScore()));
            }
            finally
            {
                friends.SetValue(null, null);
                invitable.SetValue(null, null);
            }
        }
    }
}
