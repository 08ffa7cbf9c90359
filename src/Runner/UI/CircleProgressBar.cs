using UnityEngine;

namespace Runner.UI
{
    /// <summary>
    /// A round bonus timer on the game HUD: the sprite's fill shows the time left. GamePlayView stacks
    /// the active ones in a column on their side of the screen and shows or hides them with
    /// circleShow.
    /// </summary>
    public class CircleProgressBar : MonoBehaviour
    {
        public enum ScreenAlign
        {
            LEFT,
            RIGHT
        }

        public UISprite progressSprite;
        public TweenScale circleShow;
        public ScreenAlign inScreenAlign;

        [HideInInspector]
        public bool BonusActive;

        [HideInInspector]
        public float heightInQueue;

        private GameObject mGameObject;
        private Transform mTransform;

        public GameObject cachedGameObject
        {
            get
            {
                if (mGameObject == null)
                    mGameObject = gameObject;
                return mGameObject;
            }
        }

        public Transform cachedTransform
        {
            get
            {
                if (mTransform == null)
                    mTransform = transform;
                return mTransform;
            }
        }

        /// <summary>
        /// progress is the part left, from 1 (full) to 0.
        /// </summary>
        public void SetProgress(float progress)
        {
            progressSprite.fillAmount = progress;
        }
    }
}
