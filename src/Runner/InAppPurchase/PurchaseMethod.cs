namespace Runner.InAppPurchase
{
    /// <summary>
    /// How a purchase was started: NONE for a direct store purchase, SEMIBUY for a fast purchase
    /// the user asked for from a screen, AUTOBUY for the one the not-enough-money dialog starts.
    /// </summary>
    public enum PurchaseMethod
    {
        NONE,
        SEMIBUY,
        AUTOBUY
    }
}
