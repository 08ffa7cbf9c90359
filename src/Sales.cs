/*
 * Models the sale document that XmlSerializer reads, with a revision, one sale and its timing, and
 * decides whether the sale's item is already owned. SaleItemWasBought finds the sale's row in the
 * local database through DbHelper, then the matching sale item, turns that item's name into a skin
 * index with GetskinIndexByName, and asks the player state whether that skin is available. The
 * index depends on the order of the Players or Bikes lists in Settings.settings, so settings must
 * be loaded first.
 */
using Assets.Sources.Managers.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using UnityEngine;

[XmlRootAttribute("Sales", Namespace = "", IsNullable = false)]
public class Sales
{
    public Sales()
    {

    }

    [XmlAttributeAttribute("Revision")]
    public string Revision { get; set; }

    [XmlElementAttribute("Sale")]
    public Sale Sale { get; set; }

    /// <summary>
    /// Any type other than "Player" is looked up among the bikes. The index counts only entries
    /// with a nonzero CostInCoins and starts at 1; an unknown name gives 0, because IndexOf of a
    /// null match returns -1. Example: players A (cost 0), B (100) and C (50) with the name "C"
    /// give the filtered list B, C, so C sits at position 1 and the result is 2.
    /// </summary>
    public int GetskinIndexByName(string name, string type)
    {
        if(type == "Player")
        {
            var ownPlayers = Settings.settings.coinsPurchaseSettings.Players.Where(x => x.CostInCoins != 0).ToList();
            return ownPlayers.IndexOf(ownPlayers.FirstOrDefault(x => x.Name == name)) + 1;
        }

        var ownBikes = Settings.settings.coinsPurchaseSettings.Bikes.Where(x => x.CostInCoins != 0).ToList();
        return ownBikes.IndexOf(ownBikes.FirstOrDefault(x => x.Name == name)) + 1;
    }

    /// <summary>
    /// Uses the same numbering as the overload above, but takes the name and type from a database
    /// SaleItem row.
    /// </summary>
    public int GetskinIndexByName(SaleItem saleItem)
    {
        if (saleItem.Type == "Player")
        {
            var ownPlayers = Settings.settings.coinsPurchaseSettings.Players.Where(x => x.CostInCoins != 0).ToList();
            return ownPlayers.IndexOf(ownPlayers.FirstOrDefault(x => x.Name == saleItem.Name)) + 1;
        }

        var ownBikes = Settings.settings.coinsPurchaseSettings.Bikes.Where(x => x.CostInCoins != 0).ToList();
        return ownBikes.IndexOf(ownBikes.FirstOrDefault(x => x.Name == saleItem.Name)) + 1;
    }

    public bool SaleItemWasBought()
    {
        int realIndex = 0;
        var dbSale = DbHelper.Connection.Table<SaleSetting>().FirstOrDefault(x => x.ItemName == Sale.ItemName);

        // If no row is stored for this sale's item name, the item counts as bought.
        if (dbSale == null) return true;

        // The sale item is the first row whose Item_Sale equals the stored setting's IsLocal
        // value.
        var saleItem = DbHelper.Connection.Table<SaleItem>().FirstOrDefault(x => x.Item_Sale == dbSale.IsLocal);

        if (saleItem.Type == "Player")
        {
            realIndex = GetskinIndexByName(saleItem);
            return DataManager.playerState.CheckPlayerSkinAvailable(realIndex);
        }
        else
        {
            realIndex = GetskinIndexByName(saleItem);
            return DataManager.playerState.CheckBikeSkinAvailable(realIndex);
        }
    }
}

[System.Serializable]
public class Sale
{
    public Sale()
    {

    }

    [XmlArray]
    public List<Item> Items { get; set; }

    [XmlIgnore]
    public DateTime StartTime { get; set; }

    /// <summary>
    /// Reads the server's dd.MM.yyyy form and the dd/MM/yyyy HH:mm:ss form it writes, with invariant
    /// culture. Example: "05.03.2020" reads as 5 March 2020 at midnight.
    /// </summary>
    [XmlElement("StartTime")]
    public string StartTimeSerialize
    {
        get
        {
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:dd/MM/yyyy HH:mm:ss}", StartTime);
        }

        set
        {
            DateTime dateValue;
            // A value in neither format, such as "2020-03-05", gives the current local time rather
            // than an error.
            this.StartTime = (DateTime.TryParseExact(value, new[] { "dd'.'MM'.'yyyy", "dd/MM/yyyy HH:mm:ss" }, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out dateValue)) ? dateValue : DateTime.Now;
        }
    }

    [XmlIgnore]
    public DateTime EndTime { get; set; }

    [XmlElement("EndTime")]
    public string EndTimeSerialize
    {
        get
        {
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:dd/MM/yyyy HH:mm:ss}", EndTime);
        }

        set
        {
            DateTime dateValue;
            this.EndTime = (DateTime.TryParseExact(value, new[] { "dd'.'MM'.'yyyy", "dd/MM/yyyy HH:mm:ss" }, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out dateValue)) ? dateValue : DateTime.Now;
        }
    }
    public string InApp { get; set; }
    public string ItemName { get; set; }
    public string ItemDescription { get; set; }
    public string DiscountPercentage { get; set; }

}
