/*
 * Holds the Magic Box pop-up's buttons, price label, coin and wrench icons, and the tweens that
 * MagicBoxPopUpController plays.
 */
using UnityEngine;

namespace Runner.UI
{
    public class MagicBoxPopUpView : MonoBehaviour
    {
        public UIButton btnVideo;
        public UIButton btnCoins;
        public UIButton btnClose;
		public GameObject VideoBtnContent;
		public UILabel CoinsLabel;
		public UISprite CoinsSprite;
		public UISprite WrenchSprite;
        public TweenAlpha tw_alpha;
        public TweenAlpha tw_bg_alpha;
        public TweenScale tw_scale;
    }
}
