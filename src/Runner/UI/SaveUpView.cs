/*
 * Holds the save popup's message label, yes and no buttons, and fade and scale tweens.
 */
using UnityEngine;

namespace Runner.UI
{
    public class SaveUpView : MonoBehaviour
    {
        public UILabel labelMessage;
        public UIButton btnYes;
        public UIButton btnNo;
        public TweenAlpha tw_alpha;
        public TweenScale tw_scale;
    }
}
