/*
 * References for the upgrades page, including the grid whose UpgradeItemBase children
 * UpgradesViewController collects; Awake starts the page's slide-in.
 */
using UnityEngine;
using Runner;

namespace Runner.UI
{
    public class UpgradesView : MonoBehaviour
    {
        #region Unity Interface
        public UILabel labelCoins;
        public UILabel labelWrenches;

        public UIGrid Grid;

        public UIButtonColor btnHome;
        public UIButtonColor btnUpCoins;
        public UIButtonColor btnUpWrenches;

        public GameObject tweenSprite;
        public GameObject darkness;

        private void Awake()
        {
            // Index 0 is the entry tween, and the controller sets its start point.
            tweenSprite.GetComponents<TweenPosition>()[0].ResetToBeginning();
            tweenSprite.GetComponents<TweenPosition>()[0].PlayForward();
        }

        #endregion
    }
}
