/// <summary>
/// Global holder for the loaded settings and the active sale. Init replaces both with empty objects
/// and creates every nested settings object and list, so readers find empty data rather than null;
/// activeSale's Sale stays null.
/// </summary>
public static class Settings
{
    public static SettingsXml settings;
    public static Sales activeSale;
 
    public static void Init()
    {
        settings = new SettingsXml();
        settings.bonusSettings = new BonusSettings();
        settings.coinsPurchaseSettings = new CoinsPurchaseSettings();
        settings.dailyMissionSettings = new DailyMissionSettings();
        settings.gameSettings = new GameSettings();
        settings.RewardSettings = new System.Collections.Generic.List<RewardSetting>();
        settings.bonusSettings.magicBoxSettings = new MagicBoxSettings();
        settings.bonusSettings.magicBoxSettings.MagicBoxRewards = new System.Collections.Generic.List<MagicBoxReward>();
        activeSale = new Sales();
    }
}
