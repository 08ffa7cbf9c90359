/*
 * While enabled, this bonus item turns on the player's additional multiplier with a value of 5 and
 * tints the gameplay multiplier label. Disabling it zeroes the multiplier, clears the flag and
 * restores the label to white, in reverse order.
 */
using Runner.UI;

public class AdditionalPointsBoostItem : BaseForBoostItems
{
    public override void EnableBonus()
    {
        base.EnableBonus();
        DataManager.playerState.isAdditionalMultiplerActive = true;
        DataManager.playerState.AdditionalMultipler = 5;
        GamePlayView.sharedInstance.SetLabelMultiplerColor(GUIManager.sharedInstance.labelBonusMultiplerColor);
    }

    public override void DisableBonus()
    {
        DataManager.playerState.AdditionalMultipler = 0;
        DataManager.playerState.isAdditionalMultiplerActive = false;
        GamePlayView.sharedInstance.SetLabelMultiplerColor(UnityEngine.Color.white);
        base.DisableBonus();
    }
}
