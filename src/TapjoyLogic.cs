/*
 * Sets up two Tapjoy placements, one for a magic box reward video and one for revival. For each,
 * it exposes whether content is ready and a way to show it. Start publishes the instance,
 * subscribes the handlers to the Tapjoy events and connects. The placements are created and their
 * content requested only in HandleConnectSuccess.
 */
using UnityEngine;
using TapjoyUnity;

public class TapjoyLogic : MonoBehaviour
{
    public TJPlacement TJCurrentPlaceForBox;
    /// <summary>
    /// Reads the placement directly, so it should be used only after HandleConnectSuccess has
    /// created the placement.
    /// </summary>
    public bool BoxAdReady
    {
        get
        {
            return TJCurrentPlaceForBox.IsContentReady();
        }
    }
	public TJPlacement TJCurrentPlaceForRevival;
	public bool RevivalAdReady
	{
		get
		{
			return TJCurrentPlaceForRevival.IsContentReady();
		}
	}
	public static TapjoyLogic instance;

    void Start()
    {
        instance = this;
        TJPlacement.OnContentDismiss += HandleContentDismiss;
        TJPlacement.OnContentReady += HandleContentReady;
        TJPlacement.OnContentShow += HandleContentShow;
        TJPlacement.OnPurchaseRequest += HandlePurchaseRequest;
        TJPlacement.OnRequestFailure += HandleRequestFailure;
        TJPlacement.OnRequestSuccess += HandleRequestSuccess;
        TJPlacement.OnRewardRequest += HandleRewardRequest;
        Tapjoy.OnConnectSuccess += HandleConnectSuccess;
        if (!Tapjoy.IsConnected)
        {
            Tapjoy.Connect();
        }
        else
        {
            // Already connected: no connect success comes, so the placements are made here.
            HandleConnectSuccess();
        }

    }
    public void ShowRewardVideoForMagicBox()
    {
        // Does nothing while the video is not yet loaded.
        if (TJCurrentPlaceForBox.IsContentReady())
            TJCurrentPlaceForBox.ShowContent();
    }

	public void ShowRewardVideoForRevival()
	{
		if (TJCurrentPlaceForRevival.IsContentReady())
			TJCurrentPlaceForRevival.ShowContent();
	}
    public void HandleConnectSuccess()
    {
        // The user id is set before either placement is created and requests content.
        Tapjoy.SetUserID(DbHelper.GetApplicationId());
        TJCurrentPlaceForBox = TJPlacement.CreatePlacement("Bike Rush (magic box)");
        TJCurrentPlaceForBox.RequestContent();

		// Both placements request content right away, so no further call is needed before their
		// ready checks are read.
		TJCurrentPlaceForRevival = TJPlacement.CreatePlacement("Bike Rush (for revival)");
		TJCurrentPlaceForRevival.RequestContent();
    }

    public void HandleContentDismiss(TJPlacement placement)
    {
        
    }

    public void HandleContentReady(TJPlacement placement)
    {
        
    }

    public void HandleContentShow(TJPlacement placement)
    {
        
    }

    public void HandlePurchaseRequest(TJPlacement placement, TJActionRequest request, string productId)
    {
        
    }

    public void HandleRequestFailure(TJPlacement placement, string error)
    {
        
    }

    public void HandleRequestSuccess(TJPlacement placement)
    {
        
    }

    public void HandleRewardRequest(TJPlacement placement, TJActionRequest request, string itemId, int quantity)
    {
        
    }
}
