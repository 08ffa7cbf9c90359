/*
 * Holds the main menu's buttons and labels and runs timed helpers as coroutines on this object: a
 * short delay before raising the menu-animation event, changes to the main camera's field of view,
 * and a half-second block on touch input.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Runner.UI
{
    public class MainMenuView : MonoBehaviour
    {
        #region Fields

        #region Components

        public UIButton btnFriends;
        public UIButton btnUpgrade;
        public UIButton btnShop;
        public UIButton btnMission;
        public UIButton btnDailyMission;
        public UIButton btnSettings;
        public UIButton btnCommunity;
        public UIButton btnCoins;
        public UIButton btnKeys;

        public UIButton btnPlay;

        public UIButton btnBox;
        public UIButton btnFuel;

        public UILabel labelForKeys;

        public UISprite NewIcon;

        public UILabel coinsLabel;

        public UILabel keysLabel;

        public TweenAllAtOnce tweenAllAtOnce;

        public TweenPosition tweenBoxBtn;

        public TweenPosition tweenFuelBtn;

        public UILabel FuelCounter;

        public UILabel labelHighScore { get; set; }

		public UISprite spriteDailyMissionAttention;

        #endregion

        #region Events

        public event Action OnReadyForMainMenuAnimation;

        #endregion

        private IEnumerator fovChange;

        #endregion

        #region Methods

        public void StartViewDelay()
        {
            // Started by name so StopViewDelay can stop it with the same string.
            StartCoroutine("DelayBeforeMainMenuAnimation");
        }

        /// <summary>
        /// Stops only the delayed start; FOV changes and touch blocking in progress run on.
        /// </summary>
        public void StopViewDelay()
        {
            StopCoroutine("DelayBeforeMainMenuAnimation");
        }

        /// <summary>
        /// A new change stops the one still running, so two never step against each other.
        /// </summary>
        public void ChangeFOV(float value, bool smooth = false)
        {
            // Keeping the running enumerator lets the next call stop it.
            if (fovChange != null)
                StopCoroutine(fovChange);
            fovChange = _changeFOV(value, smooth);
            StartCoroutine(fovChange);
        }

        public void BlockButtons()
        {
            StartCoroutine(DisableTouchWhenWaitingAds());
        }

        IEnumerator DisableTouchWhenWaitingAds()
        {
            // Touch stays off for 0.5 s, then is turned back on even if nothing else happened.
            GameInputManager.TurnOffTouch(true);

            yield return new WaitForSeconds(0.5f);

            GameInputManager.TurnOffTouch(false);
        }

        #endregion

        #region Coroutines

        IEnumerator _changeFOV(float value, bool smooth = false)
        {
            // Each step moves the field of view by 0.1. A wait this short resumes no earlier than
            // the next frame, so going from 60 to 70 takes about 100 frames.
            float value_delta = 0.1f;
            float time_delta = 0.001f;

            // Direction is chosen once at the start; the loop ends when within 0.1 of the target.
            bool increase = value > Camera.main.fieldOfView;

            if (smooth)
            {
                while (Mathf.Abs(Camera.main.fieldOfView - value) > 0.1f)
                {
                    if (increase)
                    {
                        Camera.main.fieldOfView += value_delta;
                    }
                    else
                    {
                        Camera.main.fieldOfView -= value_delta;
                    }

                    yield return new WaitForSeconds(time_delta);
                }
            }
            else
            {
                Camera.main.fieldOfView = value;
            }
        }

        IEnumerator DelayBeforeMainMenuAnimation()
        {
            // After about 0.01 s, raises OnReadyForMainMenuAnimation, but only when it has
            // subscribers.
            yield return new WaitForSeconds(0.01f);
            if (OnReadyForMainMenuAnimation != null)
            {
                OnReadyForMainMenuAnimation();
            }

            yield break;
        }

        #endregion
    }
}
