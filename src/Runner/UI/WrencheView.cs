/*
 * Inspector references for the wrench shop page, with separate grids for keys and wrenches; Awake
 * restarts and plays the first position tween on tweenSprite, so the page slides in when created.
 */
using UnityEngine;
using Runner;

namespace Runner.UI
{
    public class WrencheView : MonoBehaviour
    {
        #region Unity Interface
		public UILabel labelCoins;
		public UILabel labelWrenches;

        public UIButtonColor btnHome;
        public UIButtonColor btnUpCoins;
        public UIButtonColor btnUpWrenches;

        public UIGrid keysGrid;
        public UIGrid wrenchesGrid;

        public GameObject tweenSprite;
        public GameObject darkness;
        #endregion

        private void Awake()
        {
            tweenSprite.GetComponents<TweenPosition>()[0].ResetToBeginning();
            tweenSprite.GetComponents<TweenPosition>()[0].PlayForward();
        }
    }
}
