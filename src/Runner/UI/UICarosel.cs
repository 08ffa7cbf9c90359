using UnityEngine;

namespace Runner.UI
{
    /// <summary>
    /// The touch side of a character or bike carousel. Its screen enables it once the screen has slid
    /// in and disables it while the screen slides out; UIScrollViewCalvevel takes taps on its
    /// elements only while the carousel of its screen is enabled.
    /// </summary>
    public class UICarosel : MonoBehaviour
    {
    }
}
