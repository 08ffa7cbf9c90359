using System;
using System.Collections;
using Runner.Missions;
using Runner.UI;
using UnityEngine;

namespace Runner.UI
{
    /// <summary>
    /// Animates the mission-set progress bar on the game-over screen. On a multiplier level-up the bar
    /// first fills up, then HideAndRun fades the old level out and runs the bar of the new one.
    /// </summary>
    public class MagicTransform : MonoBehaviour
    {
        public static MagicTransform shared;

        /// <summary>
        /// Seconds a progress run takes, and seconds each half of the fade in HideAndRun takes.
        /// </summary>
        public float progressDuration = 1f;
        public float fadeDuration = 0.3f;

        /// <summary>
        /// Raised once when a SmoothStep run ends; its handlers are dropped after it is raised, so a
        /// screen that subscribed does not hear the runs of later screens.
        /// </summary>
        public event Action EndProgressAnimation;

        void Awake()
        {
            shared = this;
        }

        /// <summary>
        /// Runs the bar from its current value to value. When the set has just raised the multiplier,
        /// value belongs to the new level, so the bar runs to full instead.
        /// </summary>
        public void SmoothStep(float value, UIProgressBar progressBar)
        {
            StopAllCoroutines();
            StartCoroutine(SmoothStepThenNotify(MissionManager.sharedInstance.LvlUp ? 1f : value, progressBar));
        }

        /// <summary>
        /// Fades out the level counters, writes the new level's counters, empties the bar, fades the
        /// counters back in and runs the bar to the new level's progress.
        /// </summary>
        public void HideAndRun(GameOverView gameOverView)
        {
            StartCoroutine(HideAndRunRoutine(gameOverView));
        }

        private IEnumerator SmoothStepThenNotify(float value, UIProgressBar progressBar)
        {
            yield return Run(value, progressBar);
            Action handler = EndProgressAnimation;
            EndProgressAnimation = null;
            if (handler != null)
            {
                handler();
            }
        }

        private IEnumerator Run(float value, UIProgressBar progressBar)
        {
            float from = progressBar.value;
            for (float time = 0f; time < progressDuration; time += Time.deltaTime)
            {
                progressBar.value = Mathf.SmoothStep(from, value, time / progressDuration);
                yield return null;
            }
            progressBar.value = value;
        }

        private IEnumerator HideAndRunRoutine(GameOverView gameOverView)
        {
            yield return Fade(gameOverView, 1f, 0f);

            int current = MissionManager.sharedInstance.GetCurrentCountMissionToNewMultipler();
            int needed = MissionManager.sharedInstance.GetCountMissionToNewPlayerLevel();
            gameOverView.labelProgressMissionSet.text = "[b]" + current + " OF " + needed + " COMPLETE";
            gameOverView.labelCurrentMultipler.text = "[b]x" + DataManager.playerState.PlayerMultiplier;
            gameOverView.progressBarMissionSet.value = 0f;
            // The level-up has been shown; later list changes show the new level's counters.
            MissionManager.sharedInstance.LvlUp = false;

            yield return Fade(gameOverView, 0f, 1f);
            yield return Run((float)current / needed, gameOverView.progressBarMissionSet);
        }

        private IEnumerator Fade(GameOverView gameOverView, float from, float to)
        {
            for (float time = 0f; time < fadeDuration; time += Time.deltaTime)
            {
                SetAlpha(gameOverView, Mathf.Lerp(from, to, time / fadeDuration));
                yield return null;
            }
            SetAlpha(gameOverView, to);
        }

        private void SetAlpha(GameOverView gameOverView, float alpha)
        {
            gameOverView.labelProgressMissionSet.alpha = alpha;
            gameOverView.labelCurrentMultipler.alpha = alpha;
        }
    }
}
