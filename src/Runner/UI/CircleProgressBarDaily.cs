using UnityEngine;

namespace Runner.UI
{
    /// <summary>
    /// The HUD circle of the daily mission: the fill is the part of the ride done, the label the
    /// distance ridden so far.
    /// </summary>
    public class CircleProgressBarDaily : CircleProgressBar
    {
        public UILabel labelValue;

        public void setText(float value)
        {
            labelValue.text = ((int)value).ToString();
        }
    }
}
