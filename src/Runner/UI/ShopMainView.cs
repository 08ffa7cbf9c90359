/*
 * Inspector-wired references for the shop hub. When created it restarts and plays the first
 * position tween on tweenSprite; when destroyed it nulls ShopMainController's static tween and
 * darkness references so that child pages stop using them.
 */
using UnityEngine;

namespace Runner.UI
{
    public class ShopMainView : MonoBehaviour
    {
        #region Unity Interface
        public UILabel labelWrenches;
        public UILabel labelCoins;

        public UIButtonColor btnHome;
        public UIButtonColor btnUpCoins;
        public UIButtonColor btnUpWrenches;
        public UIButtonColor btnCoins;
        public UIButtonColor btnBooster;
        public UIButtonColor btnBike;
        public UIButtonColor btnDeals;
        public UIButtonColor btnWrenches;
        public UIButtonColor btnCharacters;
        public UIButtonColor btnUpgrades;

        public GameObject tweenSprite;
        public GameObject darkness;
        public TweenAlpha alpha;
        #endregion

        private void Awake()
        {
            tweenSprite.GetComponents<TweenPosition>()[0].ResetToBeginning();
            tweenSprite.GetComponents<TweenPosition>()[0].PlayForward();
        }

        private void OnDestroy()
        {
            // UpgradesViewController.Close checks _move for null before replaying the hub's
            // slide-in.
            ShopMainController._move = null;
            ShopMainController._darkness = null;
        }
    }
}
