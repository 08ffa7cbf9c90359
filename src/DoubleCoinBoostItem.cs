using Runner.UI;

/// <summary>
/// The double-coins quick boost: while it is active every coin picked up counts twice
/// (PlayerState.CoinFactor). DisableBonus puts the factor back before calling the base class.
/// </summary>
public class DoubleCoinBoostItem : BaseForBoostItems
{
    public override void EnableBonus()
    {
        base.EnableBonus();
        DataManager.playerState.CoinFactor = 2;
    }

    public override void DisableBonus()
    {
        DataManager.playerState.CoinFactor = 1;
        base.DisableBonus();
    }
}
