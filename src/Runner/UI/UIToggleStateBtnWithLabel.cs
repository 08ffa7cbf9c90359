using UnityEngine;

namespace Runner.ToggleBtn
{
    /// <summary>
    /// A two-state button whose label also changes with the state.
    /// </summary>
    public class UIToggleStateBtnWithLabel : UIToggleStateBtn
    {
        public UILabel label;
        public string enabledText;
        public string disabledText;

        protected override void UpdateState()
        {
            base.UpdateState();
            label.text = isEnabled ? enabledText : disabledText;
        }
    }
}
