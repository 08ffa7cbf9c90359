using UnityEngine;

namespace Runner.ToggleBtn
{
    /// <summary>
    /// A two-state button face (sound on/off and the like): stateEnabled shows while it is
    /// enabled, stateDisabled while it is not.
    /// </summary>
    public class UIToggleStateBtn : MonoBehaviour
    {
        public GameObject stateEnabled;
        public GameObject stateDisabled;

        private bool mIsEnabled = true;

        public bool isEnabled
        {
            get { return mIsEnabled; }
            set
            {
                mIsEnabled = value;
                UpdateState();
            }
        }

        public void toggleEnableState()
        {
            isEnabled = !isEnabled;
        }

        protected virtual void UpdateState()
        {
            stateEnabled.SetActive(mIsEnabled);
            stateDisabled.SetActive(!mIsEnabled);
        }
    }
}
