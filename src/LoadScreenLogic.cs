/// <summary>
/// State of the loading screen. ShowSettingsPopUp is set when the server holds progress saved from
/// another device, so the user is asked which copy to keep.
/// </summary>
public static class LoadScreenLogic
{
    public static bool ShowSettingsPopUp;
}
