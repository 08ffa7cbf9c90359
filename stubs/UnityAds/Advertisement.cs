// Stand-in for Unity Ads (UnityEngine.Advertisements.Advertisement). The game only asks whether a video
// is ready; by this project's rule an ad is always ready.
namespace UnityEngine.Advertisements
{
    public static class Advertisement
    {
        public static bool IsReady()
        {
            return true;
        }
    }
}
