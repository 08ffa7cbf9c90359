using UnityEngine;
using MATSDK;

public class TuneLogic : MonoBehaviour {

    void Awake()
    {
#if !Standalone
        MATBinding.Init("YOUR_ADVERTISER_ID", "YOUR_CONVERSION_KEY");
        MATBinding.MeasureSession();
#endif
    }

    void OnApplicationPause(bool pauseStatus)
    {
        if (!pauseStatus)
        {
#if !Standalone
            MATBinding.MeasureSession();
#endif
        }
    }
}
