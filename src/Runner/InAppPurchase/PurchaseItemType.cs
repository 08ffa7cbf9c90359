namespace Runner.InAppPurchase
{
    /// <summary>
    /// The kind of item the last purchase was for (LastPurchase.itemType), so the purchase result
    /// is granted to the right shop list.
    /// </summary>
    public enum PurchaseItemType
    {
        PLAYER,
        BIKE,
        BOOST,
        SALE,
        UPGRADE
    }
}
