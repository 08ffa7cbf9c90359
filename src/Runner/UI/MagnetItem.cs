/*
 * Magnet boost upgrade row whose level is MagnetBoostProgress; each buy below the cap moves it up
 * one, stores it and refreshes the row through UpgradeItemBase.buyItem.
 */
namespace Runner.UI
{
    public class MagnetItem : UpgradeItemBase
    {
        public override void buyItem()
        {
            // At the cap nothing changes: there is no increment, no save and no mission event.
            if (isItemMaxLevel())
            {
                return;
            }

            DataManager.playerState.MagnetBoostProgress++;
            DbHelper.SaveNow(PlayerPrefKeys.magnetBoostProgress, DataManager.playerState.MagnetBoostProgress, DbHelper.Tables.PlayerSettings);

            base.buyItem();
        }

        protected override void updateProgressBar(bool afterPurchase = false)
        {
            base.updateProgressBar();

            // UpgradesViewController.viewWillAppear also sets this label, so it stays current both
            // on entry and after a buy.
            labelDuration.text = BonusDuration().ToString();

            progressBar.SetProgress(DataManager.playerState.MagnetBoostProgress, afterPurchase);
        }

        public override bool isItemMaxLevel()
        {
            if (DataManager.playerState.MagnetBoostProgress == DataManager.playerState.boostUpgradeMaxCount)
            {
                return true;
            }

            return false;
        }

        public override int CurrentItemLevel()
        {
            return DataManager.playerState.MagnetBoostProgress;
        }

        public override int BonusDuration()
        {
            // Uses the same formula as the other boost rows, so equal levels give equal durations.
            return PlayerPrefDefs.bonusBaseTimeDuration + CurrentItemLevel() * DataManager.playerState.boostTimePerStep;
        }
    }
}
