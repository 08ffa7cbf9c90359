/*
 * Root object for XML (de)serialization: shop items, each written as an Item element, plus game
 * settings.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

public class Configuration {
    //***   Items   ***
    [XmlElement("Item")]
    public List<ShopItem> shopItem = new List<ShopItem>();

    [XmlElement("GameSettings")]
    public GameSettings gameSettings = new GameSettings();
}
