// A small replacement of NGUI's UIProgressBar and UISlider (outside code that can't be had), written
// from the game's callers: a value from 0 to 1 that reports its changes through onChange.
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
        // As NGUI does, the bar reports its value once when it starts (SettingsViewController skips it).
        EventDelegate.Execute(onChange);
    }
}

public class UISlider : UIProgressBar
{
}
