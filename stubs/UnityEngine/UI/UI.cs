// Stand-in for Unity's uGUI (UnityEngine.UI Image and Text), used by the splash screen: each keeps what
// the script sets; nothing is drawn.
namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
    }

    public class Image : Graphic
    {
        public float fillAmount = 1f;
    }

    public class Text : Graphic
    {
        public string text = "";
    }
}

namespace UnityEngine.Assertions
{
    // The namespace is imported by GameOverView.cs; no member of it is used.
    internal static class NamespaceMarker
    {
    }
}
