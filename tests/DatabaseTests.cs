/*
 * Checks DbHelper's database rules on a fresh device each time: which migration scripts InitDb
 * runs, and how values queued with SetGameAndPlayerSettings reach the PlayerSettings table only
 * when SaveInDb is called. Each test first calls Device.NewDatabase, so the shipped migrations
 * have already set the stored version and built the tables.
 */
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class DatabaseTests
    {
        /// <summary>
        /// The test gives each script its version as the asset's name and its SQL as the asset's
        /// text.
        /// </summary>
        static TextAsset Script(string version, string sql)
        {
            return new TextAsset(sql) { name = version };
        }

        /// <summary>
        /// A key with no row reads as an empty string, and the asserts below rely on that.
        /// </summary>
        static string Log(string key)
        {
            return DbHelper.GetGameAndPlayerSettings(key, DbHelper.Tables.InGameLogs);
        }

        [Fact]
        public void OnlyMigrationsNewerThanTheStoredVersionRunAndInArrayOrder()
        {
            Device.NewDatabase();
            // The asserts take the version stored by the shipped migrations to be at least 1.0 and
            // below 1.1.5. So 0.9 and 1.0 are skipped, and 1.2 then 1.1.5 both run in array order:
            // the insert of 'a' is then updated to 'b'. The script named next is not applied.
            DbHelper.InitDb(new[]
            {
                Script("0.9", "INSERT INTO InGameLogs (Key, Value) VALUES ('old', '1')"),
                Script("1.0", "INSERT INTO InGameLogs (Key, Value) VALUES ('same', '1')"),
                Script("1.2", "INSERT INTO InGameLogs (Key, Value) VALUES ('step', 'a')"),
                Script("1.1.5", "UPDATE InGameLogs SET Value = 'b' WHERE Key = 'step'"),
                Script("next", "INSERT INTO InGameLogs (Key, Value) VALUES ('named', '1')"),
            });

            Assert.Equal("", Log("old"));
            Assert.Equal("", Log("same"));
            Assert.Equal("b", Log("step"));
            Assert.Equal("", Log("named"));
        }

        [Fact]
        public void QueuedSettingsAreWrittenOnSaveLastValueWinningAndUnknownKeysSkipped()
        {
            Device.NewDatabase();
            DbHelper.SetGameAndPlayerSettings("k_PlayerLevel", 2);
            DbHelper.SetGameAndPlayerSettings("k_PlayerLevel", 3);
            DbHelper.SetGameAndPlayerSettings("k_PlayerLevel", 3);
            DbHelper.SetGameAndPlayerSettings("no_such_key", 1);
            // The queued value is not yet in the table before the save.
            Assert.NotEqual("3", DbHelper.GetGameAndPlayerSettings("k_PlayerLevel"));

            DbHelper.SaveInDb();

            Assert.Equal("3", DbHelper.GetGameAndPlayerSettings("k_PlayerLevel"));
            Assert.Equal(0, DbHelper.Connection.ExecuteScalar<int>("SELECT count(*) FROM PlayerSettings WHERE Key = 'no_such_key'"));
        }

        [Fact]
        public void SettingsQueuedOnAnotherThreadWhileSavesRunAreNeitherLostNorInTheSavesWay()
        {
            Device.NewDatabase();
            Task queue = Task.Run(() =>
            {
                for (int i = 0; i < 200000; i++)
                {
                    DbHelper.SetGameAndPlayerSettings("k_PlayerLevel", 2);
                }
                DbHelper.SetGameAndPlayerSettings("k_PlayerLevel", 3);
            });
            // Saves keep running while the other thread is still queueing. The save after Wait
            // writes whatever was queued last, so 3 must win and no queued value may be lost.
            while (!queue.IsCompleted)
            {
                DbHelper.SaveInDb();
            }
            queue.Wait();
            DbHelper.SaveInDb();

            Assert.Equal("3", DbHelper.GetGameAndPlayerSettings("k_PlayerLevel"));
        }
    }
}
