using UnityEngine;

/// <summary>
/// The loading screen shown over the UI while a Facebook login and the progress sync run (GUIManager
/// LoadingScreen). When the sync ends (UpdateManager.SetSyncState) it closes; if the server held
/// progress saved from another device (ShowSettingsPopUp), the user is first asked which copy to keep.
/// </summary>
public class LoadScreenLogic : MonoBehaviour
{
    public static bool ShowSettingsPopUp;

    void OnEnable()
    {
        UpdateManager.SetSyncState += OnSyncState;
    }

    void OnDisable()
    {
        UpdateManager.SetSyncState -= OnSyncState;
    }

    void OnSyncState()
    {
        if (ShowSettingsPopUp)
        {
            ShowSettingsPopUp = false;
            UpdateManager.sharedInstance.ShowLoadSavePopUP();
        }
        Destroy(gameObject);
    }
}
