/*
 * Animates a mission-complete banner each time its object is enabled: it slides in and fades in
 * from its start alpha, and after missionCompletePopupDelay seconds it asks GUIManager whether the
 * banner should be destroyed.
 */
using UnityEngine;

public class PopUpMissionDoneView : MonoBehaviour
{
    public UILabel labelMissionTitle;
    public TweenAlpha tweenAlpha;
    public TweenPosition tweenPosition;
    private GameObject m_CachedGameObject;

    private float missionCompletePopupDelay = 2f;

    /// <summary>
    /// Caches gameObject on first read; the setter lets callers replace the cached object.
    /// </summary>
    public GameObject cachedGameObject
    {
        get
        {
            if (m_CachedGameObject == null)
            {
                m_CachedGameObject = gameObject;
            }
            return m_CachedGameObject;
        }
        set
        {
            m_CachedGameObject = value;
        }
    }

    private void OnEnable()
    {
        StartInvokeShowingMissionDone();
    }

    public void StartInvokeShowingMissionDone()
    {
        Invoke("FinishShowingPopup", missionCompletePopupDelay);
        tweenPosition.PlayForward();
        tweenAlpha.ResetToBeginning();
        tweenAlpha.PlayForward();
    }

    private void FinishShowingPopup()
    {
        GUIManager.sharedInstance.CheckMissionDonePopupForDestroy();
    }
}
