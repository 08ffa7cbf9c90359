using UnityEngine;

namespace Runner.UI
{
    /// <summary>
    /// The screen's size in UIRoot virtual units, as ShopMainController computes the width: the
    /// height is the root's activeHeight and the width is the screen width scaled by the same ratio.
    /// </summary>
    public class DisplaySize
    {
        public float width;
        public float height;

        public void CalculateSize()
        {
            UIRoot root = GUIManager.sharedInstance.uiRoot;
            float ratio = (float)root.activeHeight / Screen.height;
            width = Mathf.Ceil(Screen.width * ratio);
            height = root.activeHeight;
        }
    }
}
