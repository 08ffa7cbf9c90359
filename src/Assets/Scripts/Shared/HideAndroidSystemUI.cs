using UnityEngine;

namespace Assets.Scripts.Shared
{
    /// <summary>
    /// Hides Android's navigation bar so the game fills the screen. Only an Android device has
    /// that bar: on any other platform DisableNavUI does nothing. No Android activity is there to
    /// ask, so on Android it only logs the request.
    /// </summary>
    public static class HideAndroidSystemUI
    {
        public static void DisableNavUI()
        {
            if (Application.platform != RuntimePlatform.Android)
            {
                return;
            }
            Debug.Log("HideAndroidSystemUI: hide the navigation bar");
        }
    }
}
