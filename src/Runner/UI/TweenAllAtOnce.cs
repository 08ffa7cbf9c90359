using AnimationOrTween;
using UnityEngine;

namespace Runner.UI
{
    /// <summary>
    /// Plays every tween under this object (its own and its children's) together, as one tween.
    /// </summary>
    public class TweenAllAtOnce : MonoBehaviour
    {
        private UITweener[] mTweens;
        private float mDuration;

        /// <summary>
        /// The way the group was last played.
        /// </summary>
        public Direction directionAtOnce { get; private set; }

        private UITweener[] tweens
        {
            get
            {
                if (mTweens == null)
                    mTweens = GetComponentsInChildren<UITweener>(true);
                return mTweens;
            }
        }

        /// <summary>
        /// How far the group has played: 0 before it first plays forward and after it has played
        /// back, 1 once it has fully played forward.
        /// </summary>
        public float tweenFactor
        {
            get
            {
                float factor = 0f;
                foreach (UITweener tween in tweens)
                {
                    factor = Mathf.Max(factor, tween.tweenFactor);
                }
                return factor;
            }
        }

        /// <summary>
        /// Setting it gives every tween of the group that duration.
        /// </summary>
        public float duration
        {
            get { return mDuration; }
            set
            {
                mDuration = value;
                foreach (UITweener tween in tweens)
                {
                    tween.duration = value;
                }
            }
        }

        public void PlayForward()
        {
            directionAtOnce = Direction.Forward;
            foreach (UITweener tween in tweens)
            {
                tween.PlayForward();
            }
        }

        public void PlayReverse()
        {
            directionAtOnce = Direction.Reverse;
            foreach (UITweener tween in tweens)
            {
                tween.PlayReverse();
            }
        }
    }
}
