/*
 * Row type for a SQLite4Unity3d price table: an item's id, name, type and description, with its
 * cost in coins, keys and collection.
 */
using SQLite4Unity3d;

public class Price
{
    [PrimaryKey, AutoIncrement]
    public int Id { get; set; }
    public int ItemId { get; set; }
    public string ItemName { get; set; }
    public int CostInCoins { get; set; }
    public int CostInKeys { get; set; }
    public int CostInCollection { get; set; }
    public string ItemType { get; set; }
    public string Description { get; set; }
}
