/*
 * Drives the bike shop's ability-upgrade panel for the bike centred in the scroll view: star
 * progress, the upgrade button, the cost and value labels, and their tweens. Init must supply the
 * scroll view first, since every method reads it. UpdateAbilityForBikeCurrentBike caches the
 * bike's upgrade count in _abilityProgress, and GetUpgradeCost caches the next price in
 * _upgradeCost. The labels, the statistics event and GetAbilityUpgradeCost all read these caches,
 * so they reflect whichever of those calls ran last.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System;

namespace Runner.UI
{
    public class AbilityUpgrade : MonoBehaviour
    {
        /// <summary>
        /// This is the upgrade count at which a bike is fully upgraded (six 0.1 steps of Ability
        /// progress); at this count the upgrade widget is hidden.
        /// </summary>
        private const int ABILITY_UPGRADE_MAX_LEVEL = 6;
        /// <summary>
        /// This factor is used when the settings give an upgrade cost factor of 0.
        /// </summary>
        private const float UPGRADE_COST_FACTOR_DEFAULT = 4.6875f;

        [SerializeField]
        private TweenPosition tweenPosition;

        [SerializeField]
        private TweenAlpha tweenAlpha;

        [SerializeField]
        private StarProgressBar starProgress;
        [SerializeField]
        private UIWidget BikeUpgradeWidget;
        [SerializeField]
        private UILabel labelAbilityCost;
        [SerializeField]
        private UILabel labelAbilityNextLevel;
        [SerializeField]
        private UILabel labelAbilityDescription;

        private bool isTweenInit = false;
        private int _upgradeCost = 0;
        private int _abilityProgress;

        private UIScrollViewCalvevel bikeScroll;
        private bool isCurrentBikeBuyed;

        public void Init(UIScrollViewCalvevel bikeScroll)
        {
            this.bikeScroll = bikeScroll;
        }

        public void UpgradeAbility()
        { 
            // Improve runs before the progress is re-read, so the stars, labels and cost all show
            // the new level.
            bikeScroll.GetCurrentScrollElement().Ability.Improve();
            UpdateAbilityAfterPurchaseUpgrade();
            UpdateAbilityLabels(true);
        }

        public void OpenBuyedBike()
        {
            // A bike without an ability shows as the normal display does, without upgrade and stars.
            if (IsCurrentBikeWithoutAbility())
            {
                UpdateDisplayBikeAbilityProgress();
                return;
            }
            UpdateAbilityForBikeCurrentBike();
            BikeUpgradeWidget.gameObject.SetActive(true);
            starProgress.SetVisibleState(true);
            // The star bar is placed at x 0 first; PlayOpenBikeAbilityTween then moves its tweened
            // object from x 0 to x -174 while the upgrade widget fades in.
            SetProgressBarInCenter(true);
            PlayOpenBikeAbilityTween();
            UpdateAbilityLabels(false);
        }

        public void UpdateAbilityAfterPurchaseUpgrade()
        {
            UpdateAbilityForBikeCurrentBike();
            starProgress.SetProgress(_abilityProgress, true);
            // Reaching exactly the maximum hides the upgrade widget through a tween rather than at
            // once.
            if (_abilityProgress == ABILITY_UPGRADE_MAX_LEVEL)
            {
                PlayMaxLevelAbilityTween();
            }
        }

        private void UpdateAbilityLabels(bool isUpgradeBought)
        {
            var ability = bikeScroll.GetCurrentScrollElement().Ability;
            float nextAbilityValue = ability.GetNextValue();
            float curAbilityValue = ability.GetAbsoluteValue();

            // Every "#" in the templates becomes the value formatted with up to two decimals: 3
            // shows as "3", 2.5 as "2.5" and 1.234 as "1.23".
            labelAbilityDescription.text = ability.AbilityDiscription.Replace("#", string.Format("{0:0.##}", curAbilityValue));
            labelAbilityNextLevel.text = ability.AbilityValue.Replace("#", string.Format("{0:0.##}", nextAbilityValue));

            // This refreshes _upgradeCost for level _abilityProgress + 1 before the statistics
            // parameters below read it.
            UpdateNextAbilityCost();

            // Send upgrade statistic
            var statParams = new Dictionary<string, string>
            {
                {"Bike Name", bikeScroll.GetCurrentElementName()},
                {"Grade", _abilityProgress.ToString()},
                {"Cost", _upgradeCost.ToString()}
            };
            // Only after an upgrade, not when a newly bought bike is opened.
            if (isUpgradeBought)
                Stats.Statistics.CustomEventWithParametrs(Stats.Events.Buy_Bike_Upgrade, statParams);
        }

        public void UpdateDisplayBikeAbilityProgress()
        {
            // Any running open or max-level tween is stopped first, so switching bikes
            // mid-animation leaves no pending callback or motion.
            StopBikeAbilityTweens();
            
            if (!IsCurrentBikeWithoutAbility())
            {
                // A bike that is not owned shows empty stars in the centre and no upgrade button.
                if (!DataManager.playerState.CheckBikeSkinAvailable(bikeScroll.currentObjectIndex))
                {
                    BikeUpgradeWidget.gameObject.SetActive(false);
                    starProgress.SetVisibleState(true);
                    starProgress.SetProgress(0, false);
                    SetProgressBarInCenter(true);
                    return;
                }

                UpdateAbilityForBikeCurrentBike();
                // Alpha is forced to 1 here because a fade stopped by StopBikeAbilityTweens can
                // leave the widget partly transparent.
                if (_abilityProgress < ABILITY_UPGRADE_MAX_LEVEL)
                {
                    BikeUpgradeWidget.alpha = 1;
                    BikeUpgradeWidget.gameObject.SetActive(true);
                    starProgress.SetVisibleState(true);
                    SetProgressBarInCenter(false);
                    UpdateNextAbilityCost();
                }
                else
                {
                    BikeUpgradeWidget.gameObject.SetActive(false);
                    starProgress.SetVisibleState(true);
                    SetProgressBarInCenter(true);
                }
                starProgress.SetProgress(_abilityProgress, false);
            } 
            else
            {
                BikeUpgradeWidget.gameObject.SetActive(false);
                starProgress.SetVisibleState(false);
            }
        }
        
        private void UpdateAbilityForBikeCurrentBike()
        {
            // This stores the number of 0.1 steps this bike's ability has above its default, which
            // is the count the stars display.
            _abilityProgress = bikeScroll.GetScrollElementByIndex(bikeScroll.currentObjectIndex).Ability.GetImproveCount();
        }
        private void UpdateNextAbilityCost()
        {
            // This prices the next level: at progress 2 the label shows the cost of level 3.
            labelAbilityCost.text = GetUpgradeCost(_abilityProgress + 1);
        }

        public string GetUpgradeCost(int progress)
        {
            // The price basis is the bike's coin price from the purchase settings, looked up by
            // the current element's name.
            var purchaseItem = Settings.settings.coinsPurchaseSettings.Bikes.Find (x => x.Name == bikeScroll.GetCurrentElementName ());
            var itemPrice = purchaseItem.CostInCoins;
            var upgradeFactor = Settings.settings.gameSettings.UpgradeCostFactor == 0 ? UPGRADE_COST_FACTOR_DEFAULT : Settings.settings.gameSettings.UpgradeCostFactor;
            // The cost is ceil(price × level × factor / 100), then passed to MathExtensions.Round
            // with 100. For example, an 8000-coin bike at level 1 with factor 4.6875 gives 8000 ×
            // 4.6875 / 100 = 375 before that rounding.
            _upgradeCost = MathExtensions.Round((int)Math.Ceiling(itemPrice * (progress * upgradeFactor) / 100f), 100);
            
            return _upgradeCost.ToString();
        }

        private void SetProgressBarInCenter(bool isCenter)
        {
            if(isCenter)
            {
                starProgress.cachedTransform.localPosition = new Vector3(0, starProgress.cachedTransform.localPosition.y, starProgress.cachedTransform.localPosition.z);
            } else 
            {
                starProgress.cachedTransform.localPosition = new Vector3(starProgress.defaultProgressBarPositionX, starProgress.cachedTransform.localPosition.y, starProgress.cachedTransform.localPosition.z);
            }
        }

        private void PlayOpenBikeAbilityTween()
        {
            StopBikeAbilityTweens();

            // Resetting tweenFactor to 0 makes each tween start again from its beginning, even
            // after an earlier run.
            tweenPosition.tweenFactor = 0;
            tweenPosition.duration = 0.6f;
            tweenPosition.delay = 0;
            tweenPosition.from = new Vector3(0, tweenPosition.from.y, tweenPosition.from.z);
            tweenPosition.to = new Vector3(-174, tweenPosition.from.y, tweenPosition.from.z);
            tweenPosition.PlayForward();

            BikeUpgradeWidget.alpha = 0;
            tweenAlpha.duration = 0.4f;
            tweenAlpha.tweenFactor = 0;
            tweenAlpha.from = 0;
            tweenAlpha.to = 1;
            tweenAlpha.delay = 0.3f;

            // AddOnFinished adds a callback on every call, which is why StopBikeAbilityTweens
            // clears the lists before each new tween.
            tweenAlpha.AddOnFinished(new EventDelegate(OnOpenBuyedBikeTweenFinished));
            tweenAlpha.PlayForward();
        }
        
        private void PlayMaxLevelAbilityTween()
        {
            StopBikeAbilityTweens();

            tweenAlpha.duration = 0.4f;
            tweenAlpha.tweenFactor = 0;
            tweenAlpha.from = 1;
            tweenAlpha.to = 0;
            tweenAlpha.delay = 0;
            tweenAlpha.PlayForward();

            tweenPosition.tweenFactor = 0;
            tweenPosition.duration = 0.6f;
            // The 0.5 s delay lets the 0.4 s fade finish before the slide back to x 0 begins.
            tweenPosition.delay = 0.5f;
            tweenPosition.from = new Vector3(-174, tweenPosition.from.y, tweenPosition.from.z);
            tweenPosition.to = new Vector3(0, tweenPosition.from.y, tweenPosition.from.z);
            tweenPosition.AddOnFinished(new EventDelegate(OnMaxLevelBikeTweenFinished));
            tweenPosition.PlayForward();
        }

        public void OnOpenBuyedBikeTweenFinished()
        {
            StopBikeAbilityTweens();
        }
        
        public void OnMaxLevelBikeTweenFinished()
        {
            StopBikeAbilityTweens();
            // The widget is hidden first, then its alpha is restored to 1 so it is visible the
            // next time it is activated.
            BikeUpgradeWidget.gameObject.SetActive(false);
            BikeUpgradeWidget.alpha = 1;
        }

        private void StopBikeAbilityTweens()
        {
            tweenAlpha.onFinished.Clear(); 
            tweenPosition.onFinished.Clear();
            tweenPosition.enabled = false;
            tweenAlpha.enabled = false;
        }

        public int GetAbilityUpgradeCost()
        {
            return _upgradeCost;
        }

        private bool IsCurrentBikeWithoutAbility()
        {
            // An empty AbilityName marks a bike with no ability; such bikes show neither stars nor
            // the upgrade button.
            return string.IsNullOrEmpty(bikeScroll.GetCurrentScrollElement().Ability.AbilityName);
        }
    }
}
