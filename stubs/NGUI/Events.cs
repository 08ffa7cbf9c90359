// A small replacement of NGUI's event system (outside code that can't be had), written from the game's
// callers: UICamera delivers clicks, UIEventListener, UIButtonColor and UIButton receive them.
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class UICamera : MonoBehaviour
{
    static readonly List<UICamera> enabledCameras = new List<UICamera>();

    /// <summary>The camera that sent the last event.</summary>
    public static Camera currentCamera;

    /// <summary>Host entry point for a tap: sends OnClick to the object, as NGUI does on a touch that
    /// is pressed and released on it, if the object is active in the hierarchy, its collider is enabled
    /// and an enabled UICamera is in the scene. Returns whether the click was sent.</summary>
    public static bool Click(GameObject go)
    {
        if (enabledCameras.Count == 0 || go == null || !go.activeInHierarchy)
        {
            return false;
        }
        Collider col = go.GetComponent<Collider>();
        if (col == null || !col.enabled)
        {
            return false;
        }
        currentCamera = enabledCameras[0].GetComponent<Camera>();
        go.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver);
        return true;
    }

    void OnEnable()
    {
        enabledCameras.Add(this);
    }

    void OnDisable()
    {
        enabledCameras.Remove(this);
    }
}

public class UIEventListener : MonoBehaviour
{
    public delegate void VoidDelegate(GameObject go);

    public VoidDelegate onClick;

    /// <summary>The object's listener, added if it has none.</summary>
    public static UIEventListener Get(GameObject go)
    {
        UIEventListener listener = go.GetComponent<UIEventListener>();
        if (listener == null)
        {
            listener = go.AddComponent<UIEventListener>();
        }
        return listener;
    }

    void OnClick()
    {
        if (onClick != null)
        {
            onClick(gameObject);
        }
    }
}

public class UIButtonColor : MonoBehaviour
{
    public enum State
    {
        Normal,
        Disabled
    }

    State mState = State.Normal;
    Color mDefaultColor = Color.white;

    public State state
    {
        get { return mState; }
        set { SetState(value, false); }
    }

    /// <summary>The colour of the Normal state.</summary>
    public Color defaultColor
    {
        get { return mDefaultColor; }
        set { mDefaultColor = value; }
    }

    /// <summary>Sets the button's state (instant: without a colour tween).</summary>
    public void SetState(State state, bool instant)
    {
        mState = state;
    }
}

public class UIButton : UIButtonColor
{
    public List<EventDelegate> onClick = new List<EventDelegate>();

    /// <summary>Whether the button takes clicks: enabled, with an enabled collider. Setting it switches
    /// the collider (or, without one, the button) and the Normal/Disabled state.</summary>
    public bool isEnabled
    {
        get
        {
            Collider col = collider;
            return enabled && col != null && col.enabled;
        }
        set
        {
            if (isEnabled == value)
            {
                return;
            }
            Collider col = collider;
            if (col != null)
            {
                col.enabled = value;
                SetState(value ? State.Normal : State.Disabled, false);
            }
            else
            {
                enabled = value;
            }
        }
    }

    void OnClick()
    {
        if (isEnabled)
        {
            EventDelegate.Execute(onClick);
        }
    }
}
