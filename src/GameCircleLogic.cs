using UnityEngine;

/// <summary>
/// The achievements wrapper. Progress is a count kept in the AchievementState table
/// ("&lt;id&gt;_current" up to "&lt;id&gt;_max"; both rows must exist); each update adds to it, saves it
/// through DbHelper and writes the new percentage to the log.
/// </summary>
public class GameCircleLogic : MonoBehaviour
{
    public static GameCircleLogic shared;

    void Awake()
    {
        shared = this;
    }

    /// <summary>
    /// Adds steps to the achievement's count, up to its maximum.
    /// </summary>
    public void UpdateAchievementProgress(string achievementId, int steps)
    {
        float maxValue;
        float currentValue;
        DbHelper.GetAchievementProgress(achievementId, out maxValue, out currentValue);
        currentValue = Mathf.Min(currentValue + steps, maxValue);
        StartCoroutine(DbHelper.Shared.UpdateAchievementProgress(achievementId, currentValue));
        Debug.Log("Achievement " + achievementId + ": " + (currentValue / maxValue * 100f) + "%");
    }
}
