// A small replacement of NGUI's UIProgressBar and UISlider (outside code that can't be had), written
// from the game's callers: a value from 0 to 1 that reports its changes through onChange; a slider also
// takes taps.
using System.Collections.Generic;
using UnityEngine;

public class UIProgressBar : MonoBehaviour
{
    [SerializeField] float mValue = 1f;

    public UIWidget backgroundWidget;

    /// <summary>Run when the value changes, and once when the bar starts.</summary>
    public List<EventDelegate> onChange = new List<EventDelegate>();

    public Transform cachedTransform
    {
        get { return transform; }
    }

    public float value
    {
        get { return mValue; }
        set
        {
            float v = Mathf.Clamp01(value);
            if (v == mValue)
            {
                return;
            }
            mValue = v;
            EventDelegate.Execute(onChange);
        }
    }

    void Start()
    {
        OnStart();
        // As NGUI does, the bar reports its value once when it starts (SettingsViewController skips it).
        EventDelegate.Execute(onChange);
    }

    protected virtual void OnStart()
    {
    }
}

public class UISlider : UIProgressBar
{
    /// <summary>As NGUI's slider: presses on the background's collider, or else on the slider's own, move the
    /// thumb to where they land. The host's tap has no position; it lands at the end away from the thumb, so a
    /// tap flips an on/off slider.</summary>
    protected override void OnStart()
    {
        GameObject bg = backgroundWidget != null && backgroundWidget.GetComponent<Collider>() != null ? backgroundWidget.gameObject : gameObject;
        UIEventListener.Get(bg).onClick += OnPressBackground;
    }

    void OnPressBackground(GameObject go)
    {
        value = value < 0.5f ? 1f : 0f;
    }
}
