/*
 * Picks the active sale at start and keeps a local rotation of discounted items. A database sale
 * row with IsLocal 0 is used while its end time lies ahead. Otherwise the local row drives
 * GetNextSale, which reuses that row while it is unexpired, or else picks the next item by
 * alternating bikes and players with a counter kept in player settings. Each new local sale is
 * written back by UpdateSaleInformationInDB, which upserts the local row, replaces the sale-item
 * rows with a single row and saves the counter. The chosen sale is published through
 * Settings.activeSale.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Sources.Managers.Models;
using SQLite4Unity3d;
using UnityEngine;

public class SaleManager : MonoBehaviour
{
    private Sale _activeSale;
    /// <summary>
    /// Rotation counter, a 1-based index into the list of the type being offered; it is loaded from
    /// and saved to the SaleCounter setting.
    /// </summary>
    private int _sequenceNumber;
    public static SaleManager Share;

    public SaleManager(Sale activeSale)
    {
    }

    public void UpdateActiveSale()
    {
        SetActiveSale();
    }

    private void SetActiveSale()
    {
        TableQuery<SaleSetting> saleSettingTb = DbHelper.Connection.Table<SaleSetting>();
        SaleSetting remoteSale = saleSettingTb.FirstOrDefault(x => x.IsLocal == 0);
        if (remoteSale != null)
        {
            // Stored times use the fixed pattern dd/MM/yyyy HH:mm:ss with the invariant culture,
            // so ParseExact throws on a row in any other form; the comparison is against local
            // time.
            DateTime endTime = DateTime.ParseExact(remoteSale.EndTime, "dd/MM/yyyy HH:mm:ss",
                System.Globalization.CultureInfo.InvariantCulture);
            if (DateTime.Now < endTime)
            {
                CreateSaleInstance(remoteSale);
            }
            else
            {
                // An expired remote sale falls back to the local rotation exactly as when no
                // remote sale exists.
                GetNextSale(saleSettingTb.FirstOrDefault(x => x.IsLocal == 1));
            }
        }
        else
        {
            GetNextSale(saleSettingTb.FirstOrDefault(x => x.IsLocal == 1));
        }
    }

    private int GetSaleNumber()
    {
        // Int32.Parse throws if the setting text is not a whole number.
        return Int32.Parse(DbHelper.GetGameAndPlayerSettings("SaleCounter", DbHelper.Tables.PlayerSettings));
    }

    private void CreateSaleInstance(SaleSetting saleSetting)
    {
        _activeSale = new Sale
        {
            ItemName = saleSetting.ItemName,
            ItemDescription = saleSetting.ItemDescription,
            InApp = saleSetting.InApp,
            DiscountPercentage = saleSetting.DiscountPercentage,
            StartTime = DateTime.ParseExact(saleSetting.StartTime, "dd/MM/yyyy HH:mm:ss",
                System.Globalization.CultureInfo.InvariantCulture),
            EndTime = DateTime.ParseExact(saleSetting.EndTime, "dd/MM/yyyy HH:mm:ss",
                System.Globalization.CultureInfo.InvariantCulture)
        };

        // When the new Sale has no item list, the item comes from the SaleItem row whose Item_Sale
        // equals the setting's IsLocal, or else it is built from the sale's item name.
        if (_activeSale.Items == null)
        {
            _activeSale.Items = new List<Item>();
            SaleItem item = DbHelper.Connection.Table<SaleItem>()
                .FirstOrDefault(x => x.Item_Sale == saleSetting.IsLocal) ?? CreateItemForSale(saleSetting);

            _activeSale.Items.Add(new Item()
            {
                Name = item.Name,
                Type = item.Type
            });
        }
        Settings.activeSale.Sale = _activeSale;
    }

    private SaleItem CreateItemForSale(SaleSetting saleSetting)
    {
        // Any name not found among the purchasable players is treated as a bike.
        bool isPlayer = Settings.settings.coinsPurchaseSettings.Players.Exists(x => x.Name == saleSetting.ItemName);

        SaleItem item = new SaleItem
        {
            Name = saleSetting.ItemName,
            Type = isPlayer ? "Player" : "Bike"
        };
        return item;
    }

    private void GetNextSale(SaleSetting before)
    {
        if (before == null)
        {
            // With no local row yet, the first sale is the second player in the list, at 25
            // percent for two days; First throws if there are fewer than two players.
            Player player = Settings.settings.coinsPurchaseSettings.Players.Skip(1).First();
            before = new SaleSetting()
            {
                ItemName = player.Name,
                ItemDescription = player.Description,
                IsLocal = 1,
                DiscountPercentage = "25",
                StartTime = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:dd/MM/yyyy HH:mm:ss}", DateTime.Now),
                EndTime = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:dd/MM/yyyy HH:mm:ss}", DateTime.Now.AddDays(2)),
            };
            CreateSaleInstance(before);
            // The counter written here is the field's current value, which is not read from
            // settings on this path; GetNextSale later turns a stored 0 into 1.
            UpdateSaleInformationInDB();
            return;
        }

        DateTime endTime = DateTime.ParseExact(before.EndTime, "dd/MM/yyyy HH:mm:ss",
                System.Globalization.CultureInfo.InvariantCulture);
        if (DateTime.Now < endTime)
        {
            // An unexpired local sale is rebuilt in memory and nothing is written.
            CreateSaleInstance(before);
            return;
        }

        Item nextSaleItem = new Item();
        // The previous item's type decides which list comes next; without a stored row the type is
        // inferred from the item name.
        SaleItem item = DbHelper.Connection.Table<SaleItem>()
                .FirstOrDefault(x => x.Item_Sale == before.IsLocal);
        if (item == null)
            item = CreateItemForSale(before);
        Dictionary<string, List<string>> dictionary = new Dictionary<string, List<string>>();

        // Only items with a nonzero coin cost take part in the rotation.
        List<string> playersNames = Settings.settings.coinsPurchaseSettings.Players.Where(x => x.CostInCoins != 0)
        .Select(x => x.Name).ToList();
        List<string> bikesNames = Settings.settings.coinsPurchaseSettings.Bikes.Where(x => x.CostInCoins != 0)
        .Select(x => x.Name).ToList();
        dictionary.Add("Bike", bikesNames);
        dictionary.Add("Player", playersNames);
        _sequenceNumber = GetSaleNumber();
        _sequenceNumber = _sequenceNumber == 0 ? 1 : _sequenceNumber;

        // After a bike the counter advances and a player is offered; after a player a bike is
        // offered at the same counter. For example, counter 2 with a stored Bike gives players[2]
        // with counter 3, and the next expiry gives bikes[2] at counter 3.
        if (item.Type == "Bike")
        {
            nextSaleItem.Type = "Player";
            _sequenceNumber++;
        }
        else
        {
            nextSaleItem.Type = "Bike";
        }

        // When the counter passes the end of the chosen list, the other list is tried (a player
        // there takes the counter one further). If that one is exhausted too, the rotation restarts
        // at the first player with counter 1.
        if (_sequenceNumber > dictionary[nextSaleItem.Type].Count)
        {
            string type = nextSaleItem.Type == "Bike" ? "Player" : "Bike";
            // With 2 bikes, 5 players and counter 3 after a player, the bike list overflows;
            // players are checked at 3 + 1 = 4, and players[3] is offered with counter 4.
            if (_sequenceNumber + (type == "Player" ? 1 : 0) > dictionary[type].Count)
            {
                _sequenceNumber = 1;
                // First throws if no player has a nonzero coin cost.
                nextSaleItem.Name = dictionary["Player"].First();
                nextSaleItem.Type = "Player";
            }
            else
            {
                if (nextSaleItem.Type == "Bike")
                    _sequenceNumber++;

                nextSaleItem.Type = type;
                nextSaleItem.Name = dictionary[nextSaleItem.Type][_sequenceNumber - 1];
            }
        }
        else
        {
            nextSaleItem.Name = dictionary[nextSaleItem.Type][_sequenceNumber - 1];
        }

        // The Price row for the chosen name supplies the name and description; items costing more
        // than 100000 coins get 10 percent off and all others get 25.
        Price cost = DbHelper.Connection.Table<Price>().FirstOrDefault(x => x.ItemName == nextSaleItem.Name);

        Settings.activeSale.Sale = new Sale
        {
            ItemName = cost.ItemName,
            ItemDescription = cost.Description,
            InApp = String.Empty,
            DiscountPercentage = cost.CostInCoins > 100000 ? "10" : "25",
            StartTime = DateTime.Now,
            EndTime = DateTime.Now.AddDays(2),
            Items = new List<Item>()
        };
        Settings.activeSale.Sale.Items = new List<Item>();
        Settings.activeSale.Sale.Items.Add(nextSaleItem);
        UpdateSaleInformationInDB();
    }

    private void UpdateSaleInformationInDB()
    {
        // One local row is kept: it is updated in place when present and otherwise inserted with
        // IsLocal 1.
        SaleSetting localSale =
            DbHelper.Connection.Table<SaleSetting>().FirstOrDefault(x => x.IsLocal == 1);

        if (localSale != null)
        {
            localSale.EndTime = Settings.activeSale.Sale.EndTimeSerialize;
            localSale.StartTime = Settings.activeSale.Sale.StartTimeSerialize;
            localSale.ItemName = Settings.activeSale.Sale.ItemName;
            localSale.ItemDescription = Settings.activeSale.Sale.ItemDescription;
            localSale.DiscountPercentage = Settings.activeSale.Sale.DiscountPercentage;
            DbHelper.Connection.Update(localSale);
        }
        else
        {
            SaleSetting saleSetting = new SaleSetting()
            {
                EndTime = Settings.activeSale.Sale.EndTimeSerialize,
                StartTime = Settings.activeSale.Sale.StartTimeSerialize,
                ItemName = Settings.activeSale.Sale.ItemName,
                ItemDescription = Settings.activeSale.Sale.ItemDescription,
                IsLocal = 1,
                DiscountPercentage = Settings.activeSale.Sale.DiscountPercentage,
            };
            DbHelper.Connection.Insert(saleSetting);
        }

        //Clear item table from data
        DbHelper.Connection.DeleteAll<SaleItem>();
        // The item row is tagged Item_Sale 1, matching the IsLocal value that GetNextSale and
        // CreateSaleInstance use to look it up.
        SaleItem item = new SaleItem
        {
            Name = Settings.activeSale.Sale.Items[0].Name,
            Type = Settings.activeSale.Sale.Items[0].Type,
            Item_Sale = 1
        };
        DbHelper.Connection.Insert(item);
        // Saving the counter lets the next expiry continue the rotation from this point.
        DbHelper.SaveNow("SaleCounter", _sequenceNumber, DbHelper.Tables.PlayerSettings);
    }

    void Start() {
        // Share is set here rather than in Awake, so it is null for any caller that runs before
        // this Start.
        Share = this;
        SetActiveSale();	
    }
}
