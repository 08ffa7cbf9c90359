/*
 * Consumable that grants keys: after the base purchase it finds the RewardSetting matching InAppID
 * and adds its CostInKeys amount to the player's bought keys; the same value fills the "N
 * wrenches" description.
 */
namespace Runner.UI
{
    public class KeysItem : ConsumableBase
    {
        public override void BuyItem()
        {
            base.BuyItem();

            itemCount = Settings.settings.RewardSettings.Find(x => x.InAppId == InAppID).CostInKeys;

            DataManager.playerState.AddBuyedKeyCount(itemCount);
        }

        public override void SetDescription(string description = "")
        {
            RewardSetting reward = Settings.settings.RewardSettings.Find(x => x.InAppId == InAppID);

            if (reward == null)
                return;

            Description = reward.CostInKeys + " wrenches";
            base.SetDescription();
        }
    }
}
