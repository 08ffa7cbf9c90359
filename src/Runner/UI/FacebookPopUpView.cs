/*
 * Holds the Facebook pop-up's buttons, label, icon and the tweens that FacebookPopUpController
 * plays in reverse when closing.
 */
using UnityEngine;

namespace Runner.UI
{
    public class FacebookPopUpView : MonoBehaviour
    {
        public UIButton btnClose;
        public UIButton btnLogIn;
        public UILabel buttonText;
        public UISprite spriteInButton;
        public TweenAlpha tw_alpha;
        public TweenAlpha tw_alpha_bg;
        public TweenScale tw_scale;
    }
}
