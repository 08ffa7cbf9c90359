using UnityEngine;

namespace Runner.UI
{
    /// <summary>
    /// Widgets of the update-notes notice; its controller reverses the three tweens on Close.
    /// </summary>
    public class UpdateInfoPopUpView : MonoBehaviour
    {
        public UIButton btnClose;
        public TweenAlpha alpha_bg;
        public TweenAlpha alpha;
        public TweenScale scale;
    }
}
