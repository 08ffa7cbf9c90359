/*
 * Tutorial finger hint: MyVoid replays the position tween while the shared static counter is
 * negative. Otherwise it stops that tween, enables both alpha tweens, sets time scale back to 1
 * and closes the tutorial.
 */
using UnityEngine;

public class FingerAnimation : MonoBehaviour
{
    public TweenPosition Tween;
    public TweenAlpha TweenAlpha;
    public TweenAlpha StaticTweenAlpha;
    static int count = 0;
    public void MyVoid()
    {
        if (count < 0)
        {
            count++;
            Tween.ResetToBeginning();
            Tween.PlayForward();
        }
        else
        {
            Tween.enabled = false;
            TweenAlpha.enabled = true;
            StaticTweenAlpha.enabled = true;
            Time.timeScale = 1;
            TutorialManager.Close();
        }
    }
}
