using UnityEngine;

namespace Host
{
    /// <summary>The NGUI view prefabs, built from the view classes. (To be written.)</summary>
    public static class UiPrefabs
    {
        public static void Fill(GUIManager gui) { }
        public static BaseForBoostItems[] BoostItems() { return new BaseForBoostItems[0]; }
    }
}
