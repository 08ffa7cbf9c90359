/*
 * Shop upgrade row for the double score boost: a purchase raises the stored level by one and saves
 * it at once, then lets the base class refresh the buy button, price labels and mission event from
 * the new level.
 */
namespace Runner.UI
{
    public class DoubleScoreItem : UpgradeItemBase
    {
        public override void buyItem()
        {
            if (isItemMaxLevel())
            {
                return;
            }

            // Incremented before base.buyItem so that the base refresh reads the new level and
            // shows the next step's price.
            DataManager.playerState.DoubleScoreBoostProgress++;
            DbHelper.SaveNow(PlayerPrefKeys.doubleScoreBoostProgress, DataManager.playerState.DoubleScoreBoostProgress, DbHelper.Tables.PlayerSettings);

            base.buyItem();
        }

        protected override void updateProgressBar(bool afterPurchase = false)
        {
            base.updateProgressBar();

            labelDuration.text = BonusDuration().ToString();

            progressBar.SetProgress(DataManager.playerState.DoubleScoreBoostProgress, afterPurchase);
        }

        public override bool isItemMaxLevel()
        {
            if (DataManager.playerState.DoubleScoreBoostProgress == DataManager.playerState.boostUpgradeMaxCount)
            {
                return true;
            }

            return false;
        }

        public override int CurrentItemLevel()
        {
            return DataManager.playerState.DoubleScoreBoostProgress;
        }

        public override int BonusDuration()
        {
            // For example, with a base of 10, a step of 2 and level 3, the duration is 10 + 3 * 2
            // = 16.
            return PlayerPrefDefs.bonusBaseTimeDuration + CurrentItemLevel() * DataManager.playerState.boostTimePerStep;
        }
    }
}
