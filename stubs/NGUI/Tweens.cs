// A small replacement of NGUI's tweens (outside code that can't be had), written from the game's
// callers: UITweener runs a factor from 0 to 1 (or back) over frames and applies it through
// TweenAlpha, TweenPosition, TweenScale, TweenRotation and TweenFOV.
using System.Collections.Generic;
using UnityEngine;

namespace AnimationOrTween
{
    public enum Direction
    {
        Reverse = -1,
        Forward = 1
    }
}

/// <summary>Plays while enabled: after delay seconds it moves the factor toward 1 (forward) or 0 (reverse)
/// by 1/duration a second, in real time when ignoreTimeScale is set, else in game time. At the end it
/// disables itself and runs onFinished once.</summary>
public abstract class UITweener : MonoBehaviour
{
    public float delay;
    public float duration = 1f;
    public bool ignoreTimeScale = true;
    public List<EventDelegate> onFinished = new List<EventDelegate>();

    float factor;
    bool reverse;
    bool begun;
    float startTime;

    public float tweenFactor
    {
        get { return factor; }
        set { factor = Mathf.Clamp01(value); }
    }

    public void AddOnFinished(EventDelegate del)
    {
        onFinished.Add(del);
    }

    public void AddOnFinished(EventDelegate.Callback callback)
    {
        onFinished.Add(new EventDelegate(callback));
    }

    public void Play()
    {
        Play(true);
    }

    public void Play(bool forward)
    {
        reverse = !forward;
        enabled = true;
    }

    public void PlayForward()
    {
        Play(true);
    }

    public void PlayReverse()
    {
        Play(false);
    }

    /// <summary>Puts the tween back at the start of its direction and applies that value.</summary>
    public void ResetToBeginning()
    {
        begun = false;
        factor = reverse ? 1f : 0f;
        OnUpdate(factor);
    }

    /// <summary>Applies the value at the given factor.</summary>
    protected abstract void OnUpdate(float factor);

    /// <summary>Starts playing forward from the first frame, as TweenPosition.Begin does.</summary>
    internal void Restart(float duration)
    {
        begun = false;
        factor = 0f;
        reverse = false;
        this.duration = duration;
        enabled = true;
    }

    void Update()
    {
        float time = ignoreTimeScale ? Time.unscaledTime : Time.time;
        if (!begun)
        {
            begun = true;
            startTime = time + delay;
        }
        if (time < startTime)
        {
            return;
        }
        float delta = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
        float step = duration > 0f ? delta / duration : 1f;
        factor += reverse ? -step : step;
        if (duration > 0f && factor >= 0f && factor <= 1f)
        {
            OnUpdate(factor);
            return;
        }
        factor = Mathf.Clamp01(factor);
        OnUpdate(factor);
        enabled = false;
        EventDelegate.Execute(onFinished);
    }

    void OnDisable()
    {
        begun = false;
    }
}

public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;

    UIRect rect;
    float kept = 1f;

    /// <summary>The alpha of the object's UIRect (or, without one, of the first in its children).</summary>
    public float value
    {
        get
        {
            UIRect r = Rect();
            return r != null ? r.alpha : kept;
        }
        set
        {
            kept = value;
            UIRect r = Rect();
            if (r != null)
            {
                r.alpha = value;
            }
        }
    }

    UIRect Rect()
    {
        if (rect == null)
        {
            rect = GetComponent<UIRect>() ?? GetComponentInChildren<UIRect>();
        }
        return rect;
    }

    protected override void OnUpdate(float factor)
    {
        value = Mathf.Lerp(from, to, factor);
    }
}

public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;

    public Vector3 value
    {
        get { return transform.localPosition; }
        set { transform.localPosition = value; }
    }

    /// <summary>Moves the object from where it is to pos (local) over duration seconds.</summary>
    public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
    {
        TweenPosition comp = go.GetComponent<TweenPosition>() ?? go.AddComponent<TweenPosition>();
        comp.from = comp.value;
        comp.to = pos;
        comp.Restart(duration);
        return comp;
    }

    protected override void OnUpdate(float factor)
    {
        value = Vector3.Lerp(from, to, factor);
    }
}

public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one;
    public Vector3 to = Vector3.one;

    public Vector3 value
    {
        get { return transform.localScale; }
        set { transform.localScale = value; }
    }

    protected override void OnUpdate(float factor)
    {
        value = Vector3.Lerp(from, to, factor);
    }
}

public class TweenRotation : UITweener
{
    /// <summary>Euler angles; each angle is tweened on its own, so a turn past 360 degrees plays out.</summary>
    public Vector3 from;
    public Vector3 to;

    public Quaternion value
    {
        get { return transform.localRotation; }
        set { transform.localRotation = value; }
    }

    protected override void OnUpdate(float factor)
    {
        value = Quaternion.Euler(Vector3.Lerp(from, to, factor));
    }
}

public class TweenFOV : UITweener
{
    public float from = 45f;
    public float to = 45f;

    /// <summary>The field of view of the object's camera.</summary>
    public float value
    {
        get { return GetComponent<Camera>().fieldOfView; }
        set { GetComponent<Camera>().fieldOfView = value; }
    }

    protected override void OnUpdate(float factor)
    {
        value = Mathf.Lerp(from, to, factor);
    }
}
