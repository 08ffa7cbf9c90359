/*
 * Holds the rate popup's three answer buttons and the fade and scale tweens that RateItController
 * reverses on close.
 */
using UnityEngine;

namespace Runner.UI
{
    public class RateItView : MonoBehaviour
    {
        public UIButton btnYes;
        public UIButton btnNo;
        public UIButton btnLater;
        public TweenAlpha tw_alpha_bg;
        public TweenAlpha tw_alpha;
        public TweenScale tw_scale;
    }
}
