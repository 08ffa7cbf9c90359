/*
 * Keeps the game's settings, key-value state, sale data, shop prices, purchase rewards, friends
 * and achievement progress in a local SQLite database, and syncs parts of it with XML files
 * fetched from a settings server. InitDb must run first. It chooses a platform-specific database
 * path, copies bundled files into place, opens two connections to that path and runs migrations
 * newer than the stored DBVersion. It then loads the table contents into Settings.settings. The
 * DeSerialize coroutine later pulls server XML and, when the settings version changed, rewrites
 * the GameSetting, Price and Reward tables through UpdateGameSettingsInDb. Key-value writes either
 * go into a locked queue flushed by SaveInDb or are written at once by SaveNow.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.Data;
using System.Linq;
using System.Xml.Serialization;
using UnityEngine;
using System.IO;
using Mono.Data.Sqlite;
using Assets.Sources.Managers.Models;
using Runner.InAppPurchase;
using Runner.Missions.DailyMission;
using SQLite4Unity3d;
using System.Reflection;
using System.Linq.Expressions;
using System.Xml.Linq;
using Runner;
using Runner.Missions;
using Runner.PersonController;
using Runner.Social.CalvevelFacebook;
using DailyMission = Assets.Sources.Managers.Models.DailyMission;


public class DbHelper : MonoBehaviour
{
    /// <summary>
    /// Each member's name is used as the SQL table name through ToString, so renaming a member
    /// changes which table the queries hit.
    /// </summary>
    public enum Tables
    {
        InGameLogs,
        MissionsState,
        MissionsStatistics,
        PlayerSettings,
        DailyMission,
        Bonuses,
        Price,
        Reward,
        GameSetting
    }


    /// <summary>
    /// Each asset's name is parsed as a version and its text holds semicolon-separated SQL
    /// statements. InitDb keeps the previous array when called without one.
    /// </summary>
    public static TextAsset[] dbMigration;
    public string ConnectionString;

    /// <summary>
    /// ADO.NET connection used for raw commands such as the friend reads and CreateNewKey. Many
    /// methods open it on demand and only some close it again.
    /// </summary>
    public static IDbConnection dbcon;
    /// <summary>
    /// ORM connection to the same DbPath, used for most table reads and writes.
    /// </summary>
    public static SQLiteConnection Connection;
    /// <summary>
    /// Assigned only in Start, so it stays null until this component has started.
    /// </summary>
    public static DbHelper Shared;

    /// <summary>
    /// After InitDb this holds the database file path that Connection opens.
    /// </summary>
    public static string DbPath = string.Empty;
    /// <summary>
    /// Decrypted text of the mission settings file, filled by InitDb on every platform branch.
    /// </summary>
    public static string MissionXmLinString;
    /// <summary>
    /// Queued (table, key, value) triples. Every access is inside a lock on this list.
    /// </summary>
    private static List<Tuple<string, string, string>> _pendingWrites = new List<Tuple<string, string, string>>();

    /// <summary>
    /// Set only at the very end of InitDb, after settings have been loaded.
    /// </summary>
    public static bool IsInit = false;

    /// <summary>
    /// Set when at least one migration script has run during this session.
    /// </summary>
    public static bool WasUpdate = false;

    /// <summary>
    /// Base address; the file names Version.xml, ActiveSale.xml, Settings.xml and
    /// MissionSettings.xml are appended to it.
    /// </summary>
    private static string _settingsUrl = "https://settings.example/release/";

    public static void ShowLog()
    {
    }

    /// <summary>
    /// Unity calls this once before the first frame, so static users of Shared must not run
    /// earlier.
    /// </summary>
    void Start()
    {
        Shared = this;
    }

    /// <summary>
    /// Returns true when v2 is null or empty, or when v1 is strictly greater. It returns false when
    /// they are equal, when v1 is lower, or when either fails to parse. System.Version compares
    /// each component as a number, so "1.10" vs "1.2" gives true, because 10 &gt; 2.
    /// </summary>
    private static bool VersionComparer(string v1, string v2)
    {
        if ( string.IsNullOrEmpty(v2))
        {
            return true;
        }
        try
        {
            Version version1 = new Version(v1);
            Version version2 = new Version(v2);
            var result = version1.CompareTo(version2);
            if (result > 0)
                  return true;//version1 is greater

             return false;

        }
        catch (Exception)
        {
            return false;
        }

    }

    private static void CheckDBVersion()
    {
        // An empty result here makes VersionComparer return true for every migration, so all
        // scripts run.
        var DbVersion = GetGameAndPlayerSettings("DBVersion", Tables.PlayerSettings);


        // Migrations run in array order and are not sorted. The stored version is read once before
        // the loop, so every script is compared against that same value.
        for (int i = 0; i < dbMigration.Length; i++)
        {
            if (VersionComparer(dbMigration[i].name, DbVersion))
            {
                WasUpdate = true;
                var text = dbMigration[i].text;
                try
                {
                    // The script is split on every ';', so a semicolon inside a literal or trigger
                    // body would cut a statement. Within one script, the first failing statement
                    // stops the rest of it, but later scripts still run.
                    text.Split(';').ToList().ForEach(x =>
                    {
                        if(!string.IsNullOrEmpty(x))
                        Connection.Execute(x);
                      
                    });
                }
                catch (Exception)
                {
                }
            }
        }
    }

    /// <summary>
    /// A coroutine chain runs in order: Version.xml, then ActiveSale.xml, then Settings.xml only if
    /// the version changed, then MissionSettings.xml. Each download is polled once per frame until
    /// it finishes or reports an error.
    /// </summary>
    public static IEnumerator DeSerialize()
    {
        var version = string.Empty;
        WWW www = null;
        var url = _settingsUrl + "Version.xml";
        try
        {
            www = new WWW(url);
        }
        catch(Exception)
        {
        }
        // Polls once per frame until the request completes or reports an error.
        while (!www.isDone && www.error == null)
        {
            yield return null;
        }

        if (www.error == null)
        {
            var xml = www.text;
            var xDoc = XDocument.Parse(xml);
            // The document's root element must be named "version"; its text becomes the server
            // settings version.
            version = xDoc.Element("version").Value;
        }
        else
        {
            // If Version.xml cannot be fetched, nothing else is downloaded or applied in this run.
            yield break;
        }

        // The locally stored version is read from the GameSetting table; it is empty until the
        // first successful settings download.
        var currentVersion = GetGameAndPlayerSettings("SettingVersion", Tables.GameSetting);

        url = _settingsUrl + "ActiveSale.xml";
        www = new WWW(url);
        while (!www.isDone && www.error == null)
        {
            yield return null;
        }

        if (www.error == null)
        {
            XmlSerializer deserializer = new XmlSerializer(typeof(Sales));
            TextReader textReader = new StringReader(www.text);
            var activeSales = (Sales)deserializer.Deserialize(textReader);

            // Sale data is applied whenever its revision differs from the stored one,
            // independently of the settings version check below.
            if (activeSales.Revision != GetSaleRevision())
            {
                Settings.activeSale = activeSales;
                UpdateSaleSettings();
            }
        }

        www.Dispose();

        // This is a plain string inequality, not VersionComparer, so any change on the server,
        // including a lower version, triggers a full settings refresh.
        if (currentVersion != version)
        {
            url = _settingsUrl + "Settings.xml";
            www = new WWW(url);

            while (!www.isDone && www.error == null)
            {
                yield return null;
            }

            if (www.error == null)
            {
                XmlSerializer deserializer = new XmlSerializer(typeof(SettingsXml));
                TextReader textReader = new StringReader(www.text);
                try
                {
                    // If deserialization fails, Settings.settings keeps its previous contents, and
                    // the steps below still write those values to the database.
                    Settings.settings = (SettingsXml)deserializer.Deserialize(textReader);
                }
                catch(Exception)
                {
                }

                // The database is rewritten first; the player, daily mission and bonus components
                // then reload from the new values.
                UpdateGameSettingsInDb();
                PlayerController.sharedInstance.UpdateGameSettings();
                DailySettings.LoadSettings();
                BonusManager.shared.UpdateBonusPrices();
                     
                    
            }
            // This event is sent whenever the versions differ, whether or not Settings.xml
            // downloaded.
            if (Stats.Statistics != null)
                Stats.Statistics.CustomEvent(Stats.Events.Setting_Update_From_Server);
            // SettingVersion is saved only when Settings.xml was downloaded, so a failed download is
            // retried on the next run.
            if (www.error == null)
                SaveNow("SettingVersion", version, Tables.GameSetting);
        }
        else
        {
            // When the versions match, the mission settings file is not fetched either.
            yield break;
        }
        url = _settingsUrl + "MissionSettings.xml";
        www = new WWW(url);
        
        while (!www.isDone && www.error == null)
        {
            yield return null;
        }
        
        if (www.error == null)
        {
            // The downloaded text replaces the content of MissionManager's XmlDocument before it
            // is asked to rebuild missions from it.
            MissionManager.sharedInstance.document.LoadXml(www.data);
            MissionManager.sharedInstance.UpdateMissionXML();
        }
        
        www.Dispose();
    }

    /// <summary>
    /// An ApplicationId row must already exist in PlayerSettings, because the lookup result is
    /// dereferenced directly. An empty value is replaced once by a random id and persisted, so
    /// later calls return the same id.
    /// </summary>
    public static string GetApplicationId()
    {
        var applicationIdSetting =
            Connection.Table<PlayerSettings>().FirstOrDefault(x => x.Key == "ApplicationId");

        string applicationId = applicationIdSetting.Value;

        if (string.IsNullOrEmpty(applicationId))
        {
            // The int overload excludes the upper bound, so the id is always seven digits, from
            // 1000000 to 9999998.
            applicationIdSetting.Value = UnityEngine.Random.RandomRange(1000000, 9999999).ToString();
            Connection.Update(applicationIdSetting);
        }

        return  applicationIdSetting.Value;
    }

    /// <summary>
    /// Returns the member name of a lambda such as x =&gt; x.Score, which gives "Score". The body
    /// must be a direct member access. A lambda whose body is wrapped in a conversion makes the
    /// cast throw.
    /// </summary>
    public static string GetMemberName<T, TValue>(Expression<Func<T, TValue>> memberAccess)
    {
        return ((MemberExpression)memberAccess.Body).Member.Name;
    }

    public static object GetPropValue(object src, string propName)
    {
        // GetProperty returns null for an unknown name, so a missing property surfaces as a
        // NullReferenceException here.
        return src.GetType().GetProperty(propName).GetValue(src, null);
    }

    /// <summary>
    /// Mirrors the downloaded settings into the database. Every public property of the three
    /// settings objects becomes a GameSetting row keyed by property name. Magic box reward weights,
    /// types and subweights are then synced. Finally the Price and Reward tables are dropped and
    /// rebuilt from the server lists.
    /// </summary>
    private static void UpdateGameSettingsInDb()
    {


        // Property names are used as keys without a prefix, so two of these types with a property
        // of the same name share one row.
        var settings = new List<KeyValuePair<Type, object>>
        
        {
            new KeyValuePair<Type, object>(typeof(GameSettings), Settings.settings.gameSettings),
            new KeyValuePair<Type, object>(
                typeof(BonusSettings), Settings.settings.bonusSettings),
            new KeyValuePair<Type, object>(
                typeof(DailyMissionSettings), Settings.settings.dailyMissionSettings)
        };


        // All writes below go through Connection; dbcon is only opened here.
        if (dbcon.State != ConnectionState.Open)
        {
            dbcon.Open();
        }      

        // This snapshot is taken once. Rows inserted later in this method are not in it, and edits
        // to its objects are written back by the loop near the end.
        var settingsList = Connection.Table<GameSetting>().ToList();


              
        foreach (var setting in settings)
        {
            foreach (PropertyInfo prop in setting.Key.GetProperties())
            {
                var gameSetting = settingsList.FirstOrDefault(x=>x.Key==prop.Name);

                // A null property value throws here and aborts the rest of the update.
                string val = GetPropValue(setting.Value, prop.Name).ToString();
                if (gameSetting != null)
                {
                    gameSetting.Value = val;
                    Connection.Update(gameSetting);
                }
                else
                {
                    GameSetting newSetting = new GameSetting()
                        {Key = prop.Name, Value = val};
                    Connection.Insert(newSetting);
                }
            }


        }

        // The existing subweight rows are read before any of them are changed in this method.
        var subweights = GetCoinsWeigths();

        foreach (var item in Settings.settings.bonusSettings.magicBoxSettings.MagicBoxRewards)
        {
            // Each reward is stored as two rows, "<Name>Weight" and "<Name>Type". For example, a
            // reward "Coins" with weight 30 and type 2 gives "CoinsWeight"="30" and
            // "CoinsType"="2". When the Weight row exists, the Type row must exist too, since it
            // is dereferenced directly.
            var wSetting = settingsList.FirstOrDefault(x => x.Key == item.Name + "Weight");
            if (wSetting != null)
            {
                wSetting = settingsList.FirstOrDefault(x => x.Key == item.Name + "Weight");
                // Only the in-memory snapshot object changes here; the database row is written by
                // the Update loop further down.
                wSetting.Value = item.Weight.ToString();

                var wtype = settingsList.FirstOrDefault(x => x.Key == item.Name + "Type");
                wtype.Value = item.Type.ToString();
               
            }
            else
            {
                var newWightSetting = new GameSetting();
                newWightSetting.Key = item.Name + "Weight";
                newWightSetting.Value = item.Weight.ToString();

                var newTypeSetting = new GameSetting();
                newTypeSetting.Key = item.Name + "Type";
                newTypeSetting.Value = item.Type.ToString();

                Connection.Insert(newWightSetting);
                Connection.Insert(newTypeSetting);
                  
            }

            // Subweights are stored as "<SubName>Subweight" and "<SubName>Amount" row pairs.
            if (item.SubWeights != null && item.SubWeights.Count > 0)
            {
                var subweigthList = new List<GameSetting>();
                // A subweight counts as already stored when either of its two keys is present in
                // the snapshot.
                var ubWeightsToUpdate = item.SubWeights.Where(x => settingsList.Any(y =>
                    y.Key == x.Name + "Subweight" ||
                    y.Key == x.Name + "Amount")).ToList();

                var subWeigthToInsert = item.SubWeights.Except(ubWeightsToUpdate);

                // Stored subweight rows for this coin whose names match no incoming subweight are
                // collected for deletion. For example, if the database holds Coins1 to Coins3 and
                // the server sends Coins1 and Coins2, the Coins3Subweight and Coins3Amount rows
                // are removed.
                if (subweights.ContainsKey(item.Name))
                {
                    subweigthList = subweights[item.Name]
                        .Where(x => !item.SubWeights.Any(y => x.Key == y.Name + "Subweight" || x.Key == y.Name + "Amount"))
                        .ToList();
                }


                var newSubweight = new List<GameSetting>();

                // Each new subweight yields two rows, its Subweight row followed by its Amount
                // row.
                foreach (var weight in subWeigthToInsert.Select((weight, count) => new { weight = weight, count = (count+1).ToString() })
                    .Select(a=>a.weight))
                {
                    newSubweight.Add(new GameSetting()
                    {
                        Key = weight.Name + "Subweight",
                        Value = weight.Weight.ToString()
                    });
                    newSubweight.Add(new GameSetting()
                    {
                        Key = weight.Name + "Amount",
                        Value = weight.Amount.ToString()
                    });
                }

                if (newSubweight.Count > 0)
                {
                    Connection.InsertAll(newSubweight);
                }

                if (subweigthList.Count > 0)
                {
                    foreach (var sub in subweigthList)
                    {
                        Connection.Delete(sub);
                    }
                }

                if (ubWeightsToUpdate.Count > 0)
                {                                        
                    foreach (var weight in ubWeightsToUpdate)
                    {
                        // Both rows of the pair must be in the snapshot for these assignments,
                        // because a subweight was selected above when only one of its keys
                        // existed.
                        settingsList.FirstOrDefault(x => x.Key == weight.Name + "Subweight").Value =
                            weight.Weight.ToString();
                        settingsList.FirstOrDefault(x => x.Key == weight.Name + "Amount").Value =
                            weight.Amount.ToString();
                    }
                }
            }

        }
        // The bonus manager's magic box is replaced with a new instance once the weights have
        // changed.
        BonusManager.shared.magicBox = new MagicBox(); 
        // Writes back every row in the snapshot, including the weight, type and subweight values
        // changed in memory above.
        foreach (var setting in settingsList)
        {
            Connection.Update(setting);
        }



        // Prices are fully replaced rather than merged. Each row is tagged Player, Bike, Boost or
        // PreStartBonus, and LoadSettingsFromDb splits them back by that tag.
        Connection.DropTable<Price>();
        Connection.CreateTable<Price>();

       
        var prices = Settings.settings.coinsPurchaseSettings.Players.Select(
                item => new Price()
                {
                    CostInKeys = item.CostInKeys, CostInCoins = item.CostInCoins,
                    CostInCollection = item.CostInCollection, ItemName = item.Name,
                    ItemType = "Player", Description = item.Description
                })
            .ToList();

        prices.AddRange(Settings.settings.coinsPurchaseSettings.Bikes.Select(
            item => new Price()
            {
                CostInKeys = item.CostInKeys, CostInCoins = item.CostInCoins,
                CostInCollection = item.CostInCollection, ItemName = item.Name,
                ItemType = "Bike", Description = item.Description
            }));
        // Boost and pre-start bonus rows carry no collection cost or description.
        prices.AddRange(Settings.settings.coinsPurchaseSettings.Boosts.Select(
            item => new Price()
            {
                CostInKeys = item.CostInKeys,
                CostInCoins = item.CostInCoins,
                ItemName = item.Name,
                ItemType = "Boost"
            }));

        prices.AddRange(Settings.settings.coinsPurchaseSettings.PreStartBonuses.Select(
            item => new Price()
            {
                CostInKeys = item.CostInKeys,
                CostInCoins = item.CostInCoins,
                ItemName = item.Name,
                ItemType = "PreStartBonus"
            }));

        Connection.InsertAll(prices);


        // Rewards are likewise dropped and rebuilt from the server list on every settings update.
        Connection.DropTable<Reward>();
        Connection.CreateTable<Reward>();
        Connection.InsertAll(Settings.settings.RewardSettings.Select(x => new Reward()
                {
                    CostInCoins = x.CostInCoins,
                    CostInKeys = x.CostInKeys,
                    InAppId = x.InAppId, NoAds = x.NoAds
                }
            ).ToList()
        );
  

    }



    /// <summary>
    /// Inserts a SaleRevision row with value "0" through the GameSetting mapping.
    /// </summary>
    private static void CreateDefaultRevision()
    {
        var saleRev = new GameSetting() { Key = "SaleRevision", Value="0"};
        Connection.Insert(saleRev);
    }


    /// <summary>
    /// Returns the stored sale revision. When the lookup throws or yields an empty string, it
    /// inserts the default row and returns "0".
    /// </summary>
    private static string GetSaleRevision()
    {
        var saleRevison = string.Empty;
        try
        {
            saleRevison = GetGameAndPlayerSettings("SaleRevision", Tables.PlayerSettings);
       
        }
        catch (Exception)
        {
            //Database is created without this setting. Create setting with default revision
            CreateDefaultRevision();
            return "0";
        }
        if (string.IsNullOrEmpty(saleRevison))
        {
            CreateDefaultRevision();
            return "0";
        }

        return saleRevison;
    }

    private static void UpdateSaleRevision(string revision)
    {
        // SaveNow writes immediately and inserts the row if the key is missing.
        SaveNow("SaleRevision", revision, Tables.PlayerSettings);
    }

    /// <summary>
    /// Applies Settings.activeSale to the database. It creates the SaleSetting and SaleItem tables
    /// when missing, then upserts the single server sale row (IsLocal == 0). It replaces every
    /// SaleItem with Item_Sale 0 by the new items and finally stores the revision.
    /// </summary>
    private static void UpdateSaleSettings()
    {
        ParameterExpression param = Expression.Parameter(typeof(SaleItem), "x");

        var tableInfo = Connection.GetTableInfo("SaleSetting");
        // GetTableInfo returns no columns for a table that does not exist, which is the signal to
        // create it.
        if (tableInfo.Count() <= 0)
        {
            Connection.CreateTable<SaleSetting>();
        }

        var tableInfoSaleItem = Connection.GetTableInfo("SaleItem");
        if (tableInfoSaleItem.Count() <= 0)
        {
            Connection.CreateTable<SaleItem>();
        }

        // Only the server sale row is touched; rows with another IsLocal value are left as they
        // are.
        var currentSale = Connection.Table<SaleSetting>().FirstOrDefault(x => x.IsLocal == 0);

        // The expression tree is equivalent to x => x.Item_Sale == 0, built through the property
        // getter.
        var saleItems = Connection.Table<SaleItem>().Where(
            Expression.Lambda<Func<SaleItem, bool>>(Expression.Equal(Expression.Property(param, typeof(SaleItem).GetMethod("get_Item_Sale")),
                Expression.Constant(0, typeof(int))), param)).ToList();
        var itemsToInsert = new List<SaleItem>();
        // New items also get Item_Sale 0, so the next sale update finds and replaces them.
        itemsToInsert.AddRange(Settings.activeSale.Sale.Items.Select(item => new SaleItem()
        {
            Item_Sale = 0,
            Name = item.Name,
            Type = item.Type
        }));


        if (currentSale == null)
        {
            SaleSetting newSetting = new SaleSetting()
            {
                ItemName = Settings.activeSale.Sale.ItemName,
                ItemDescription = Settings.activeSale.Sale.ItemDescription,
                InApp = Settings.activeSale.Sale.InApp,
                DiscountPercentage = Settings.activeSale.Sale.DiscountPercentage,
                StartTime = Settings.activeSale.Sale.StartTimeSerialize,
                EndTime = Settings.activeSale.Sale.EndTimeSerialize
            };

            Connection.Insert(newSetting);
        }
        else
        {
            currentSale.ItemName = Settings.activeSale.Sale.ItemName;
            currentSale.ItemDescription = Settings.activeSale.Sale.ItemDescription;
            currentSale.InApp = Settings.activeSale.Sale.InApp;
            currentSale.DiscountPercentage = Settings.activeSale.Sale.DiscountPercentage;
            currentSale.StartTime = Settings.activeSale.Sale.StartTimeSerialize;
            currentSale.EndTime = Settings.activeSale.Sale.EndTimeSerialize;
            Connection.Update(currentSale);
        }

        // The old items are deleted before the new ones are inserted, so items from the previous
        // sale do not linger next to the new list.
        if (saleItems != null)
        {
            foreach (var item in saleItems)
            {
                Connection.Delete(item);


            }
        }

        Connection.InsertAll(itemsToInsert);

        // The revision is stored last, after the sale row and items have been written.
        UpdateSaleRevision(Settings.activeSale.Revision);
    }

    /// <summary>
    /// Prepares the database for the current platform, opens both connections, runs pending
    /// migrations and loads settings into memory. Passing null keeps any migrations set by an
    /// earlier call.
    /// </summary>
    public static void InitDb(TextAsset[] DBMigration = null)
    {
        if (DBMigration != null)
        {
            dbMigration = DBMigration;
        }

        // The database file is listed last. DbPath is reassigned on each iteration, so after the
        // loop it points at the database, which both connections then open.
        List<string> neededFiles = new List<string>
            {"MissionSettings.xml", "BikeRushDB.byte"};

        //ANDROID
        if (Application.platform == RuntimePlatform.Android)
        {
            var file = string.Empty;
            foreach (var fileName in neededFiles)
            {
                file = Path.Combine(Application.streamingAssetsPath, fileName);

                // On Android the streaming assets sit inside the package and cannot be read with
                // File, so WWW is used to read them.
                WWW loadDb = new WWW(file);

                DbPath = Application.persistentDataPath + "/" + fileName;
                // A copy already present in persistent data is never overwritten, so later schema
                // changes must arrive through migrations.
                if (!File.Exists(DbPath))
                {
                    // Busy-waits on the main thread until the bundled file has been read.
                    while (!loadDb.isDone)
                    {
                    }

                    File.WriteAllBytes(DbPath, loadDb.bytes);
                }

                if (fileName == "MissionSettings.xml")
                {
                    // The persistent copy is decrypted, not the bundled one.
                    MissionXmLinString = CryptoProtect.DecryptFile(DbPath);
                }
            }
            dbcon = new SqliteConnection("URI=file:" + DbPath);
        }
        //IOS
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            string sourcePath = string.Empty;
            foreach (var fileName in neededFiles)
            {
                DbPath = Path.Combine(Application.persistentDataPath, fileName);
                sourcePath = Path.Combine(Application.streamingAssetsPath, fileName);
                
                if (!File.Exists(DbPath))
                {
                    // On iOS the streaming assets folder is a real directory, so a plain file copy
                    // works.
                    File.Copy(sourcePath, DbPath, true);
                }


                if (fileName == "MissionSettings.xml")
                {
                    MissionXmLinString = CryptoProtect.DecryptFile(DbPath);
                }

            }

            dbcon = new SqliteConnection("Data Source=" + DbPath);
        }
        else
        {
            DbPath = string.Empty;
            // Other platforms, such as the editor, open the bundled database in place, so every
            // write changes that file directly.
            DbPath = Application.streamingAssetsPath + "/BikeRushDB.byte";

            // open the connection
            dbcon = new SqliteConnection("Data Source=" + DbPath);
            MissionXmLinString = CryptoProtect.DecryptFile(Application.streamingAssetsPath + "/MissionSettings.xml");
        }

        try
        {
            // Opening and closing at once only probes the connection; a failure here is ignored.
            dbcon.Open();
            dbcon.Close();
        }
        catch (Exception)
        {
        }

        //Load database
        Connection = new SQLiteConnection(DbPath, false);


        
        // Migrations run before Settings.Init and LoadSettingsFromDb, so the loaded values reflect
        // the migrated schema.
        if (dbMigration != null)
        {
            CheckDBVersion();
        }

        Settings.Init();
        LoadSettingsFromDb();

        IsInit = true;
    }

    /// <summary>
    ///         Collects the subweight and amount settings of the coin bonuses.
    /// </summary>
    /// <returns>Coin name - list of its settings, each Subweight setting followed by its Amount setting</returns>
    private static Dictionary<string, List<GameSetting>> GetCoinsWeigths()
    {
        // Keys are probed as "<coin><n>Subweight" with n = 1, 2, … and collection stops at the
        // first missing n. For example, rows for 1, 2 and 4 give only [Coins1Subweight,
        // Coins1Amount, Coins2Subweight, Coins2Amount]. A missing Amount row adds null in its
        // slot.
        var settingsList = Connection.Table<GameSetting>().ToList();
        var result = new Dictionary<string, List<GameSetting>>(5);
        // Only these five names are probed. Each one gets an entry, empty when it has no rows, and
        // other rewards never receive subweights from here.
        List<string> coinsName = new List<string>()
        {
            "Bucket Wrench", "Wrench","Coins","Bag Coins","Jerrycan"
        };

        foreach (var name in coinsName)
        {
            result.Add(name,new List<GameSetting>());
            bool cont = true;
            int count = 0;
            string scount=string.Empty;
            while (cont)
            {
                count++;
                scount = count.ToString();



                var wSetting = settingsList.Where(x => x.Key==name+ scount + "Subweight") .FirstOrDefault();
                if (wSetting != null)
                {
                    var wAmount =
                        settingsList.Where(x => x.Key == name + scount + "Amount").FirstOrDefault();

                    result[name].Add(wSetting);
                    result[name].Add(wAmount);
                }
                else
                {
                    cont = false;
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Reverses UpdateGameSettingsInDb. GameSetting rows are copied into the three settings objects
    /// by property name. Magic box rewards are rebuilt from the Weight, Type and subweight rows.
    /// The shop lists and reward list are rebuilt from the Price and Reward tables.
    /// </summary>
    public static void LoadSettingsFromDb()
    {
        var settingsList = Connection.Table<GameSetting>().ToList(); 
        var settings = new List<KeyValuePair<Type, object>>();

        settings.Add(new KeyValuePair<Type, object>(typeof(GameSettings),
            Settings.settings.gameSettings));
        settings.Add(new KeyValuePair<Type, object>(
           typeof(BonusSettings), Settings.settings.bonusSettings));
        settings.Add(new KeyValuePair<Type, object>(
            typeof(DailyMissionSettings), Settings.settings.dailyMissionSettings));

        foreach (var setting in settings)
        {
            foreach (PropertyInfo prop in setting.Key.GetProperties())
            {
                try
                { 
                    // A missing key gets an empty row inserted and the property keeps its current
                    // value.
                    var val = settingsList.Find((x => x.Key == prop.Name));

                    if (val == null)
                    {
                        GameSetting newSetting = new GameSetting()
                            {Key = prop.Name, Value = string.Empty};
                        Connection.Insert(newSetting);
                        continue;
                    }

                    // Any conversion failure, such as an empty string converted to int, is
                    // swallowed for this one property only.
                    prop.SetValue(setting.Value,
                        Convert.ChangeType(val.Value, prop.PropertyType), null);
                }
                catch (Exception)
                {
                }
            }
        }

        var wights = GetCoinsWeigths();

        // Contains is case-sensitive, so "…Subweight" rows, which have a lowercase w, are not
        // picked up here; only "<Name>Weight" rows are.
        var weightSettings = settingsList.Where(x => x.Key.Contains("Weight")).ToList();
        foreach (var weight in weightSettings)
        {
            var count = 0;
            var scount = string.Empty;
            // Every occurrence of "Weight" is removed, so "CoinsWeight" gives the reward name
            // "Coins".
            var name = weight.Key.Replace("Weight", string.Empty);


            MagicBoxReward newReward = new MagicBoxReward();
            newReward.Name = name;
            newReward.Weight = int.Parse(weight.Value);
            // A matching "<Name>Type" row is required; int.Parse and the dereference both throw if
            // it is absent or not numeric.
            newReward.Type = int.Parse(
                settingsList.Where(x => x.Key == name + "Type").FirstOrDefault().Value);

            if (wights.ContainsKey(name))
            {
                newReward.SubWeights = new List<SubWeight>(); 
                // Entries come in pairs: index i holds the Subweight row and i+1 the Amount row.
                // Names are rebuilt as "<Name>1", "<Name>2", and so on.
                for (int i = 0; i < wights[name].Count; i = i + 2)
                {
                    count++;
                    scount = count.ToString();

                    newReward.SubWeights.Add(new SubWeight()
                    {
                        Name = newReward.Name + scount,
                        Amount = int.Parse(wights[name][i + 1].Value),
                        Weight = int.Parse(wights[name][i].Value)
                    });
                }

            }
            // Rewards are appended; the list is not cleared here, so each call adds one entry per
            // weight row.
            Settings.settings.bonusSettings.magicBoxSettings.MagicBoxRewards.Add(newReward);
   
        }


        // The ItemType tags written by UpdateGameSettingsInDb decide which shop list each price
        // row goes back into.
        var prices = Connection.Table<Price>().ToList();
        Settings.settings.coinsPurchaseSettings.Bikes = prices.Where(x => x.ItemType == "Bike")
            .Select(x => new Bike()
            {
                Name = x.ItemName,
                CostInCoins = x.CostInCoins,
                CostInKeys = x.CostInKeys,
                CostInCollection = x.CostInCollection,
                Description = x.Description
            }).ToList();
        Settings.settings.coinsPurchaseSettings.Players = prices.Where(x => x.ItemType == "Player")
            .Select(
                x => new Player()
                {
                    Name = x.ItemName,
                    CostInCoins = x.CostInCoins,
                    CostInKeys = x.CostInKeys, CostInCollection = x.CostInCollection,
                    Description = x.Description
                }).ToList();
        Settings.settings.coinsPurchaseSettings.Boosts = prices.Where(x => x.ItemType == "Boost")
            .Select(x => new Boost()
            {
                Name = x.ItemName,
                CostInCoins = x.CostInCoins,
                CostInKeys = x.CostInKeys
            }).ToList();
        Settings.settings.coinsPurchaseSettings.PreStartBonuses =
            prices.Where(x => x.ItemType == "PreStartBonus")
                .Select(x => new PreStartBonus()
                {
                    Name = x.ItemName,
                    CostInCoins = x.CostInCoins,
                    CostInKeys = x.CostInKeys
                }).ToList();


        var rewards = Connection.Table<Reward>().ToList();
        Settings.settings.RewardSettings = rewards.Select(x => new RewardSetting()
        {
            CostInCoins = x.CostInCoins, CostInKeys = x.CostInKeys, InAppId = x.InAppId,
            NoAds = x.NoAds
        }).ToList();

    }
    /// <summary>
    /// Picks an in-app product that covers the player's shortfall. target = wish.Count minus the
    /// current balance. It first takes the cheapest available ad-showing reward granting at least
    /// target. Otherwise it takes the largest available reward, NoAds included. With target 30 and
    /// key rewards 25, 40 and 100, it returns the 40 product. With only 10 and 25, it returns 25.
    /// </summary>
    public static string GetAppropriateIdForPurchase(WhatUserWant wish, out int amountInPurchase)
    {
        amountInPurchase = 0;

        List<string> keyList = new List<string>(PurchaseManager.GetIapProductsDict().Keys);

        // No store products loaded means no id and an amount of 0.
        if (keyList.Count == 0)
        {
            amountInPurchase = 0;
            return string.Empty;
        }

         var rewards = Connection.Table<Reward>().ToList();
        // Store product keys are stripped so they compare equal to the InAppId values stored in
        // the Reward table.
        keyList = keyList.Select(x => PurchaseManager.removeBundleFromName(x)).ToList();
        
        Reward selectedReward;

        // Only WRENCHES uses the key balance and CostInKeys; every other currency type is handled
        // as coins.
        if (wish.Type == Bonus.TypeOfCurrency.WRENCHES)
        {
            // A zero or negative target lets every reward qualify, so the smallest one is chosen.
            int target = (wish.Count - DataManager.playerState.KeyCount);
           
            var reward = rewards.Where(x => keyList.Contains(x.InAppId) && x.CostInKeys >= target && !x.NoAds)
                .OrderBy(x => x.CostInKeys).FirstOrDefault();
          
            if (reward ==null)
            {  
                reward = rewards.Where(x => keyList.Contains(x.InAppId)).OrderByDescending(x => x.CostInKeys).FirstOrDefault() ;
            }
            selectedReward = reward;
            amountInPurchase = selectedReward != null ? selectedReward.CostInKeys : 0;
        }
        else
        {
            int target = (wish.Count - DataManager.playerState.CoinCountTotal);
            var reward = rewards.Where(x => keyList.Contains(x.InAppId) && x.CostInCoins >= target&& !x.NoAds).OrderBy(x => x.CostInCoins).FirstOrDefault() ;
            if (reward == null)
            {
                reward = rewards.Where(x => keyList.Contains(x.InAppId)).OrderByDescending(x => x.CostInCoins).FirstOrDefault();
            }
            selectedReward = reward;
            amountInPurchase = selectedReward != null ? selectedReward.CostInCoins : 0;
        }
        return selectedReward != null ? selectedReward.InAppId : string.Empty;
    }




    /// <summary>
    /// Only queues the write; nothing reaches the database until SaveInDb. The value is converted
    /// to a string at queue time.
    /// </summary>
    public static void SetGameAndPlayerSettings(string key, object value, Tables table = Tables.PlayerSettings)
    {
        lock (_pendingWrites)
        {
            _pendingWrites.Add(Tuple.Create(table.ToString(), key, Convert.ToString(value)));
        }
    }

    /// <summary>
    /// Exact duplicate triples are merged. Two different values for the same key are both executed
    /// in queue order, so the value queued last wins. Keys that have no row are silently skipped
    /// because this uses UPDATE. The queue is locked while it is saved, as saves also run on
    /// background threads.
    /// </summary>
    public static void SaveInDb()
    {
        lock (_pendingWrites)
        {
            // Tuple equality is by value, so identical triples collapse to one statement.
            var listToRemoveDuplicate = _pendingWrites.Distinct().ToList();

            foreach (var query in listToRemoveDuplicate)
            {
                Connection.Execute("UPDATE " + query.Item1 + " SET Value = ? WHERE Key = ?", query.Item3, query.Item2);
            }

            // The queue is emptied inside the same lock, so writes queued by other threads during
            // the save wait until it finishes.
            _pendingWrites.Clear();
        }
    }

    /// <summary>
    /// Resets the Value of every MissionsState row to 0; any error is ignored.
    /// </summary>
    public static void CleanMissionState()
    {
        try
        {
            var query = "UPDATE MissionsState SET Value = 0 ";
            Connection.Execute(query);
            
        }
        catch (Exception)
        {
            
        }
    }

    /// <summary>
    /// Writes at once: it counts rows for the key, then runs an UPDATE or an INSERT. A queued write
    /// to the same key that SaveInDb flushes later will overwrite this value.
    /// </summary>
    public static void SaveNow(string key, object value, Tables table = Tables.PlayerSettings)
    {
        if (dbcon.State != ConnectionState.Open)
        {
            dbcon.Open();
        }
        string query = "SELECT count(*) from " + table + " WHERE Key = ?";
        var command = Connection.CreateCommand(query, key);
        int count = command.ExecuteScalar<int>();
        if (count > 0)
        {
            query = "UPDATE " + table + " SET Value = ? WHERE Key = ?";
        }
        else
        {
            query = "INSERT into " + table + "(Value , Key ) VALUES (?, ?) ";
        }

        Connection.Execute(query, Convert.ToString(value), key);
    }
    
    /// <summary>
    /// Returns an empty string when the key is missing, because the null row throws and is caught,
    /// or on any query error. Price and Reward have no case and always give an empty string. Unlike
    /// the overload below, it leaves dbcon open.
    /// </summary>
    public static string GetGameAndPlayerSettings(string key, Tables table = Tables.PlayerSettings)
    {
        string result = string.Empty;

        var query = "Select Value From " + table + " WHERE Key = ?";

        if (dbcon.State != ConnectionState.Open)
        {
            dbcon.Open();
        }
        
        // Query<T> needs a row type, so each table is read through its own mapped class.
        switch (table)
        {
            case Tables.PlayerSettings:
                try
                {
                    result = Connection.Query<PlayerSettings>(query, key).FirstOrDefault().Value;
                }
                catch (Exception)
                {
                }
                break;
            case Tables.Bonuses:
                try
                {
                    result = Connection.Query<Bonuses>(query, key).FirstOrDefault().Value;
                }
                catch (Exception)
                {
                }
                break;
            case Tables.DailyMission:
                try
                {
                    result = Connection.Query<DailyMission>(query, key).FirstOrDefault().Value;
                }
                catch (Exception)
                {
                }
                break;
            case Tables.GameSetting:
                try
                {
                    result = Connection.Query<GameSetting>(query, key).FirstOrDefault().Value;
                }
                catch (Exception )
                {
                }
                break;
            case Tables.InGameLogs:
                try
                {
                    result = Connection.Query<InGameLogs>(query, key).FirstOrDefault().Value;
                }
                catch (Exception)
                {
                }
                break;
            case Tables.MissionsState:
                try
                {
                    result = Connection.Query<MissionsState>(query, key).FirstOrDefault().Value;
                }
                catch (Exception)
                {
                }
                break;
            case Tables.MissionsStatistics:
                try
                {
                    result = Connection.Query<MissionsStatistics>(query, key).FirstOrDefault().Value;
                }
                catch (Exception)
                {
                }
                break;
        }

        return result;

    }

    /// <summary>
    /// Same lookup as above, but a missing key, an error or a stored empty string all return
    /// defaultValue. Here dbcon is closed afterwards.
    /// </summary>
    public static string GetGameAndPlayerSettings(string key, Tables table, string defaultValue)
    {
        string result = string.Empty;

        var query = "Select Value From " + table + " WHERE Key = ?";

        if (dbcon.State != ConnectionState.Open)
        {
            dbcon.Open();
        }

        try
        {
            switch (table)
            {
                case Tables.PlayerSettings:
                    result = Connection.Query<PlayerSettings>(query, key).FirstOrDefault().Value;
                    break;
                case Tables.Bonuses:
                    result = Connection.Query<Bonuses>(query, key).FirstOrDefault().Value;
                    break;
                case Tables.DailyMission:
                    result = Connection.Query<DailyMission>(query, key).FirstOrDefault().Value;
                    break;
                case Tables.GameSetting:
                    result = Connection.Query<GameSetting>(query, key).FirstOrDefault().Value;
                    break;
                case Tables.InGameLogs:
                    result = Connection.Query<InGameLogs>(query, key).FirstOrDefault().Value;
                    break;
                case Tables.MissionsState:
                    result = Connection.Query<MissionsState>(query, key).FirstOrDefault().Value;
                    break;
                case Tables.MissionsStatistics:
                    result = Connection.Query<MissionsStatistics>(query, key).FirstOrDefault().Value;
                    break;

            }
        }
        catch (Exception)
        {
        }
        finally
        {
            dbcon.Close();
        }

        return string.IsNullOrEmpty(result) ? defaultValue : result;

    }

    private static void AddParameter(IDbCommand command, string name, object value)
    {
        var parameter = command.CreateParameter();
        parameter.ParameterName = name;
        // A null value is bound as DBNull, so it is stored as SQL NULL.
        parameter.Value = value ?? DBNull.Value;
        command.Parameters.Add(parameter);
    }

    /// <summary>
    /// Inserts by position, so the table must have exactly three columns: id, key and value. NULL
    /// in the first column lets SQLite assign the id when it is an INTEGER PRIMARY KEY. The value
    /// is bound as given, without conversion to string, and errors are swallowed.
    /// </summary>
    public static void CreateNewKey(string key, string table, object value)
    {
        if (dbcon.State != ConnectionState.Open)
        {
            dbcon.Open();
        }
        try
        {
            string query = "INSERT INTO " + table + " VALUES " +
                           "(NULL, @key, @value)";
            using (IDbCommand cmnd = dbcon.CreateCommand())
            {
                cmnd.CommandText = query;
                AddParameter(cmnd, "@key", key);
                AddParameter(cmnd, "@value", value);
                cmnd.ExecuteNonQuery();
            }
        }
        catch (Exception)
        {
        }
        finally
        {
            dbcon.Close();
        }
    }

    /// <summary>
    /// Returns -1 on any error. It does not open dbcon, so with a closed connection the command
    /// throws and -1 is returned. The field name is placed into the SQL as given, defaulting to
    /// "Key".
    /// </summary>
    public static int GetRowCount(string key, string table, string field = "")
    {
        int result = -1;
        if (string.IsNullOrEmpty(field))
        {
            field = "Key";
        }

        try
        {
            string query = "SELECT count(*) as count FROM " + table + " Where " + field + "= @key";
            using (IDbCommand cmnd = dbcon.CreateCommand())
            {
                cmnd.CommandText = query;
                AddParameter(cmnd, "@key", key);
                using (IDataReader reader = cmnd.ExecuteReader())
                {
                    reader.Read();
                    result = reader.GetInt32(0);
                }
            }
        }
        catch (Exception)
        {
            
        }

        return result;
    }

    private static void SaveFriend(UserInfo friend)
    {
        // Positional insert: the Friends table must have seven columns, the first filled by
        // SQLite.
        var query = "INSERT INTO Friends VALUES (NULL, ?, ?, ?, ?, ?, ?)";
        try
        {
           
            Connection.Execute(query, friend.UserID, friend.UserName, friend.UserLastName,
                friend.GetUserScore(), friend.ImageName, friend.UserAvatarURL);
            
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Syncs the Friends table to the given list. Rows whose UserID is not in the list are deleted,
    /// unknown friends are inserted, and known ones get their score, image name and avatar updated;
    /// their names stay as first stored.
    /// </summary>
    public static void SaveFriendsInDb(List<UserInfo> friends)
    {
       if(dbcon.State != ConnectionState.Open)
        {
            dbcon.Open();
        }

        List<string> dbFriendsIds = new List<string>();

        var query = "SELECT UserID FROM Friends ";
        // Stored ids are turned into strings so Except can compare them with UserInfo.UserID.
        dbFriendsIds = Connection.Query<Friends>(query).Select(x => x.UserId).ToList().ConvertAll<string>(x => x.ToString());


   
        var listToRemove = dbFriendsIds.Except(friends.Select(x => x.UserID).ToList()).ToList();

        foreach (var toRemove in listToRemove)
        {
            query = "DELETE FROM Friends WHERE UserId = ?";
            try
            {

                Connection.Execute(query, toRemove);

            }
            catch (Exception)
            {
            }
        }



        foreach (var friend in friends)
        {
           
            // A count of -1 from a failed query also takes the update branch.
            if (GetRowCount(friend.UserID, "Friends", "UserID") == 0)
            {
                SaveFriend(friend);
            }
            else
            {

                query = "UPDATE Friends SET UserScore = ?, ImageName = ?, UserAvatarURL = ? WHERE UserID = ?";
                try
                {

                    Connection.Execute(query, friend.GetUserScore(), friend.ImageName,
                        friend.UserAvatarURL, friend.UserID);

                }
                catch (Exception)
                {
                }
            }

        }

    }


    /// <summary>
    /// Reads every friend row through dbcon and leaves the connection open. UserScore must parse as
    /// an int or the whole read throws.
    /// </summary>
    public static List<UserInfo> LoadFriends()
    {
        List<UserInfo> friends = new List<UserInfo>();

        if (dbcon.State != ConnectionState.Open)
        {
            dbcon.Open();
        }

        var query = "SELECT * FROM Friends ";
        using (IDbCommand cmnd = dbcon.CreateCommand())
        {
            cmnd.CommandText = query;
            using (IDataReader reader = cmnd.ExecuteReader())
            {
                while (reader.Read())
                {
                    // UserInfo is created with ScriptableObject.CreateInstance, since Unity
                    // objects of that kind are not built with new.
                    UserInfo newInfo = ScriptableObject.CreateInstance<UserInfo>();
                    newInfo.UserID = reader["UserID"].ToString();
                    newInfo.UserName = reader["UserName"].ToString();
                    newInfo.UserLastName = reader["UserLastName"].ToString();
                    newInfo.SetUserScore(int.Parse(reader["UserScore"].ToString()));
                    newInfo.ImageName = reader["ImageName"].ToString();
                    newInfo.UserAvatarURL = reader["UserAvatarURL"].ToString();
                    newInfo.InfoState = UserInfo.UserInfoState.IS_READY;
                    friends.Add(newInfo);
                }
            }
        }

        return friends;
    }

    public static void ClearFriendListInDb()
    {
        if (dbcon.State != ConnectionState.Open)
        {
            dbcon.Open();
        }
        
        // Removes every friend row; errors are ignored.
        var query = "DELETE FROM Friends";
        try
        {

            Connection.Execute(query);

        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Reruns the "db_struct" script from Resources on the current database, initializing it first
    /// if needed. The script is split on ';' like migrations, and the first failing statement stops
    /// the rest.
    /// </summary>
    public static void ResetSettings()
    {
        if (Connection == null)
            InitDb();
        
        
        TextAsset structAsset = Resources.Load("db_struct") as TextAsset;
        var structScript = structAsset.text;
        try
        {
            structScript.Split(';').ToList().ForEach(x =>
            {
                if (!string.IsNullOrEmpty(x))
                    Connection.Execute(x);
            });
        }
        catch (Exception)
        {
            
        }
     
    }

    /// <summary>
    /// Reads the "&lt;id&gt;_current" and "&lt;id&gt;_max" rows. A missing row throws on
    /// dereference, and float.Parse uses the current culture.
    /// </summary>
    public static void GetAchievementProgress(string achievementId,out float maxValue,out float currentValue)
    {
        var currentValueName = achievementId + "_current";
        var maxValueName = achievementId + "_max";

       
        currentValue = float.Parse(Connection.Table<AchievementState>().
            FirstOrDefault(x => x.Key == currentValueName).Value);
        maxValue =
            float.Parse(Connection.Table<AchievementState>().
                FirstOrDefault(x => x.Key == maxValueName).Value);
    }

    /// <summary>
    /// Being an iterator, it does nothing until started as a coroutine. The write happens on the
    /// first step, before it yields a frame, and the "&lt;id&gt;_current" row must already exist.
    /// </summary>
    public IEnumerator UpdateAchievementProgress(string achievementId, float currentValue)
    {
        var currentValueName = achievementId + "_current"; 
        var idRow =Connection.Table<AchievementState>().
            FirstOrDefault(x => x.Key == currentValueName);
        idRow.Value = currentValue.ToString();
        Connection.Update(idRow);
        yield return null;
    }
}
