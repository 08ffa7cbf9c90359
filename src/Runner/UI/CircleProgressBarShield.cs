using UnityEngine;

namespace Runner.UI
{
    /// <summary>
    /// The HUD circle of the fuel shield: while the shield is on the fill is its time left; after it
    /// ends the same ring refills during the cooldown and blinks through tweenAlpha. The label is the
    /// fuel left.
    /// </summary>
    public class CircleProgressBarShield : CircleProgressBar
    {
        public UILabel labelFuel;
        public TweenAlpha tweenAlpha;

        public void setText(int fuel)
        {
            labelFuel.text = fuel.ToString();
        }

        public void SetCoolDownProgress(float progress)
        {
            progressSprite.fillAmount = progress;
        }

        public float GetCoolDownProgress()
        {
            return progressSprite.fillAmount;
        }
    }
}
