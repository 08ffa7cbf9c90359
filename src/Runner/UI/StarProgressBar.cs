using Runner.UI;
using UnityEngine;

namespace Runner.UI
{
    /// <summary>
    /// A row of stars (child Star objects, in order) showing an upgrade grade: the first grade stars
    /// are lit. A star lit by a purchase pops through its scale tween.
    /// </summary>
    public class StarProgressBar : MonoBehaviour
    {
        /// <summary>
        /// The x the bar sits at when something stands beside it; taken from the prefab's position.
        /// </summary>
        [HideInInspector]
        public float defaultProgressBarPositionX;

        private Star[] stars;
        private Transform mTransform;

        public Transform cachedTransform
        {
            get
            {
                if (mTransform == null)
                    mTransform = transform;
                return mTransform;
            }
        }

        void Awake()
        {
            defaultProgressBarPositionX = cachedTransform.localPosition.x;
        }

        public void SetProgress(int grade, bool afterPurchase)
        {
            if (stars == null)
                stars = GetComponentsInChildren<Star>(true);
            for (int i = 0; i < stars.Length; i++)
            {
                stars[i].sprite.enabled = i < grade;
            }
            if (afterPurchase && grade > 0 && grade <= stars.Length)
            {
                stars[grade - 1].tweenScale.ResetToBeginning();
                stars[grade - 1].tweenScale.PlayForward();
            }
        }

        public void SetVisibleState(bool isVisible)
        {
            gameObject.SetActive(isVisible);
        }
    }
}
