// Stand-in for the Tune/MobileAppTracking SDK (MATSDK.MATBinding): there is no tracking service here, so
// each call is written to the log, one line naming the SDK, the call and its parameters.
using UnityEngine;

namespace MATSDK
{
    public static class MATBinding
    {
        public static void Init(string advertiserId, string conversionKey)
        {
            Debug.Log("MAT: Init advertiser " + advertiserId + ", conversion key " + conversionKey);
        }

        public static void MeasureSession()
        {
            Debug.Log("MAT: MeasureSession");
        }

        public static void MeasureEvent(string eventName)
        {
            Debug.Log("MAT: MeasureEvent " + eventName);
        }
    }
}
