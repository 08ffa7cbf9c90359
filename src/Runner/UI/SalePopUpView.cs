/*
 * Holds the sale popup's labels, buttons, preview models and tweens. It also runs the short-range
 * countdown that SalePopUpController starts when less than a day remains.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Runner.UI
{
    public class SalePopUpView : MonoBehaviour
    {
        public UIButton btnClose;
        public UIButton btnBuy;
        public UILabel Title;
        public UILabel SubTitle;
        public UILabel Timer;
        public UILabel BtnText;
        public UILabel OldCost;
        public GameObject[] Characters;
        public GameObject[] Bikes;
        public UIButton btnDone;
        public TweenAlpha tw_alpha;
        public TweenAlpha tw_bg_alpha;
        public TweenScale tw_scale;

        public void StartUpdateTimer()
        {
            StartCoroutine(UpdateTimer());
        }

        /// <summary>
        /// Rereads the active sale's end time every second and shows H:MM:SS, e.g. 5 h 7 min 3 s as
        /// "5:07:03", padding only minutes and seconds; after the end it shows "End!" and keeps
        /// looping until the coroutine is stopped.
        /// </summary>
        private IEnumerator UpdateTimer()
        {
            while (true)
            {
                var timeLeft = Settings.activeSale.Sale.EndTime - System.DateTime.Now;
                Timer.text = timeLeft > System.TimeSpan.Zero
                                 ? string.Format("{0}:{1}:{2}",
                                                 timeLeft.Hours,
                                                 timeLeft.Minutes < 10 ? "0" + timeLeft.Minutes : timeLeft.Minutes.ToString (),
                                                 timeLeft.Seconds < 10 ? "0" + timeLeft.Seconds : timeLeft.Seconds.ToString ())
                                 : "End!";

                yield return new WaitForSeconds(1.0f);
            }

        }
    }
}
