// A small replacement of NGUI's widgets (outside code that can't be had), written from the game's
// callers: UIRect, UIWidget, UISprite, UITexture, UILabel, UIPanel, UIRoot and UIStretch keep what the
// game sets and give it back. Nothing is drawn.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
    /// <summary>An edge's anchor; only its pixel offset is kept (there is no layout here).</summary>
    [System.Serializable]
    public class AnchorPoint
    {
        public int absolute;
    }

    public AnchorPoint leftAnchor = new AnchorPoint();
    public AnchorPoint rightAnchor = new AnchorPoint();
    public AnchorPoint bottomAnchor = new AnchorPoint();
    public AnchorPoint topAnchor = new AnchorPoint();

    public abstract float alpha { get; set; }

    public Transform cachedTransform
    {
        get { return transform; }
    }
}

public class UIWidget : UIRect
{
    public delegate void OnDimensionsChanged();

    /// <summary>Called when the widget's width or height changes.</summary>
    public OnDimensionsChanged onChange;

    public Color color = Color.white;
    [SerializeField] int mWidth = 100;
    [SerializeField] int mHeight = 100;

    public override float alpha
    {
        get { return color.a; }
        set { color.a = value; }
    }

    /// <summary>The widget's rectangle in its local space (left, bottom, right, top), centred on its
    /// position.</summary>
    public Vector4 drawingDimensions
    {
        get { return new Vector4(-mWidth / 2f, -mHeight / 2f, mWidth / 2f, mHeight / 2f); }
    }

    /// <summary>Snaps the widget to whole pixels. (A sprite's size comes from its atlas, which isn't
    /// here.)</summary>
    public void MakePixelPerfect()
    {
        Vector3 pos = cachedTransform.localPosition;
        cachedTransform.localPosition = new Vector3(Mathf.Round(pos.x), Mathf.Round(pos.y), Mathf.Round(pos.z));
    }
}

public class UIBasicSprite : UIWidget
{
    [SerializeField] float mFillAmount = 1f;

    public float fillAmount
    {
        get { return mFillAmount; }
        set { mFillAmount = Mathf.Clamp01(value); }
    }
}

public class UISprite : UIBasicSprite
{
    public string spriteName;
}

public class UITexture : UIBasicSprite
{
    public Texture mainTexture;
}

public class UILabel : UIWidget
{
    public string text = "";
    public int fontSize = 16;
}

public class UIPanel : UIRect
{
    [SerializeField] float mAlpha = 1f;

    /// <summary>The clipping rectangle: centre x, y and size.</summary>
    public Vector4 baseClipRegion;

    public override float alpha
    {
        get { return mAlpha; }
        set { mAlpha = Mathf.Clamp01(value); }
    }
}

public class UIRoot : MonoBehaviour
{
    /// <summary>The UI's height in virtual pixels, set where the scene is built.</summary>
    public int activeHeight = 720;
}

public class UIStretch : MonoBehaviour
{
    /// <summary>The object whose size this one is stretched to.</summary>
    public GameObject container;
}
