/*
 * A name and type pair, read as one entry of a sale's Items list.
 */
using UnityEngine;

public class Item
{
    public Item()
    {
    }

    public string Name { get; set; }

    public string Type { get; set; }
}
