/*
 * Shop upgrade row that reads and advances the shield boost progress counter: buying does nothing
 * at the cap, and otherwise it increments the level, saves it to the player settings table and
 * hands off to the base refresh.
 */
namespace Runner.UI
{
    public class FuelItem : UpgradeItemBase
    {
        public override void buyItem()
        {
            if (isItemMaxLevel())
            {
                return;
            }

            DataManager.playerState.ShieldBoostProgress++;
            DbHelper.SaveNow(PlayerPrefKeys.shieldBoostProgress, DataManager.playerState.ShieldBoostProgress, DbHelper.Tables.PlayerSettings);

            base.buyItem();
        }

        protected override void updateProgressBar(bool afterPurchase = false)
        {
            base.updateProgressBar();

            labelDuration.text = BonusDuration().ToString();

            progressBar.SetProgress(DataManager.playerState.ShieldBoostProgress, afterPurchase);
        }

        public override bool isItemMaxLevel()
        {
            // Exact equality with boostUpgradeMaxCount marks the cap, and the base class hides the
            // buy button from this result.
            if (DataManager.playerState.ShieldBoostProgress == DataManager.playerState.boostUpgradeMaxCount)
            {
                return true;
            }

            return false;
        }

        public override int CurrentItemLevel()
        {
            return DataManager.playerState.ShieldBoostProgress;
        }

        public override int BonusDuration()
        {
            // The duration grows linearly with the level: the base time plus the level times
            // boostTimePerStep.
            return PlayerPrefDefs.bonusBaseTimeDuration + CurrentItemLevel() * DataManager.playerState.boostTimePerStep;
        }
    }
}
