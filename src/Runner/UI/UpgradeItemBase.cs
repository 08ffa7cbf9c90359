/*
 * Base for the rows in the upgrades grid: Start and buyItem both toggle the buy button against the
 * max-level sprite and reload the next price, while subclasses supply the level, cap and duration
 * through the virtual methods.
 */
using UnityEngine;

namespace Runner.UI
{
    public class UpgradeItemBase : MonoBehaviour
    {
        public string Title;
        public string Description;
        public int price;

        public UILabel labelTitle;
        public UILabel labelDuration;
        public UILabel labelDescription;

        public StarProgressBar progressBar;

        public GameObject goCoin;
        public UILabel labelPriceCoin;
        public UILabel labelPriceKey;

        public UISprite spriteMaxLevel;
        public UIButtonColor btnBuy;

        public virtual void Start()
        {
            labelTitle.text = Title;

            if (labelDescription != null)
            {
                labelDescription.text = Description;
            }

            checkItemForMaxLevel();
            updateProgressBar();
        }

        /// <summary>
        /// Subclasses raise and save the level first and then call this, so the refresh below sees
        /// the new level; it also raises the boost-upgrade mission event.
        /// </summary>
        public virtual void buyItem()
        {
            checkItemForMaxLevel();
            updateProgressBar(true);
            Runner.Missions.MissionManager.CallEvent(Runner.Missions.MissionManager.EventUpgradeBoost);
        }

        protected virtual void updateProgressBar(bool afterPurchase = false)
        {
            float idx = CurrentItemLevel();

            // Levels outside 0 to 5 leave the price labels as they are.
            if (idx < 0 || idx > 5)
                return;

            // Boost names join the title and the level, e.g. Title "Magnet" at level 2 gives
            // "Magnet2"; a whole float prints without a decimal part.
            string ItemName = Title + idx.ToString();
            Boost boost = Settings.settings.coinsPurchaseSettings.Boosts.Find(x => x.Name == ItemName);

            // A nonzero key cost takes priority: the coin group is hidden and the key price is
            // shown; otherwise the coin price is shown.
            if (boost.CostInKeys != 0)
            {
                goCoin.SetActive(false);
				labelPriceKey.text = boost.CostInKeys.ToString();
            }
            else
            {
                goCoin.SetActive(true);
				labelPriceCoin.text = boost.CostInCoins.ToString();
            }
        }

        public virtual int BonusDuration()
        {
            return 0;
        }

        public virtual bool isItemMaxLevel()
        {
            return false;
        }

        public virtual int CurrentItemLevel()
        {
            return 0;
        }

        private void checkItemForMaxLevel()
        {
            SetBuyButtonActiveState(!(isItemMaxLevel()));
        }

        protected void SetBuyButtonActiveState(bool isActive)
        {
            btnBuy.gameObject.SetActive(isActive);
            spriteMaxLevel.gameObject.SetActive(!isActive);
        }
    }
}
