/// <summary>
/// Plain data holder for a shop entry: purchase type, in-app id, title, description, price, count
/// and item type.
/// </summary>
public class ShopItem
{
		public string ItemPurchaseType{ get; set; }
		public string InAppID{ get; set; }
		public string Title{ get; set; }
		public string Description{ get; set; }
		public int Price{ get; set; }
		public int Count{ get; set; }
		public string ItemType{ get; set; }
}
