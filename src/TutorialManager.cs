/*
 * Runs the first-launch tutorial and its tips. Awake may switch the tutorial off in player state
 * before Start reads it. Start copies the inspector arrays into static fields so the static
 * methods can reach them, then either prepares a tutorial run or hides the tutorial platform. On a
 * checkpoint death, Respawn hides the tutorial bonuses, steps checkPointNumber back and blocks
 * repeat calls until Open clears DoubleCall and shows the matching tip; Close restores normal time
 * and destroys that tip.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TutorialManager : MonoBehaviour
{

    public Transform[] SavePoint;
    public static Transform[] _SavePoint;

    public static bool Change = false;

    public CollectedObjectCollisionListener[] CollectTutorialBonuses;
    public static CollectedObjectCollisionListener[] _CollectTutorialBonuses;

    public static bool TutorialGame;

    private static bool shieldTutorialCompleated = false;

    /// <summary>
    /// Reports completion as true throughout a tutorial game; otherwise it returns the stored flag.
    /// </summary>
    public static bool IsShieldTutorialCompleated
    {
        get
        {
            if (TutorialGame)
                return true;

            return shieldTutorialCompleated;
        }
        // Writes to player state only on the first change from false to true; later sets just
        // update the field.
        private set
        {
            if (!shieldTutorialCompleated && value)
                DataManager.playerState.ShieldTutorialCompleated = true;

            shieldTutorialCompleated = value;
        }
    }

    public UIWidget[] Tips;
    public bool isTutorialShow = true;
    public static UIWidget[] _Tips;

    public static bool DoubleCall = false;

    public static int checkPointNumber = 0;

    public static GameObject LastActive = null;

    /// <summary>
    /// Awake runs before Start, so with isTutorialShow off, the tutorial and shield flags in player
    /// state are overwritten before Start reads them.
    /// </summary>
    void Awake()
    {
        if (!isTutorialShow)
        {
            DataManager.playerState.TutorialGame = false;
            DataManager.playerState.ShieldTutorialCompleated = true;
        }
    }

    private void Start()
    {
        _SavePoint = SavePoint;
        _Tips = Tips;
        _CollectTutorialBonuses = CollectTutorialBonuses;
        // If reading player state throws, the game starts without the tutorial and with the shield
        // tutorial treated as done.
        try
        {
            TutorialGame = DataManager.playerState.TutorialGame;
            shieldTutorialCompleated = DataManager.playerState.ShieldTutorialCompleated;
        }
        catch
        {
            TutorialGame = false;
            shieldTutorialCompleated = true;
        }
        if (TutorialGame)
        {
            DbHelper.SaveNow("FirstLaunch", DateTime.Now, DbHelper.Tables.PlayerSettings);
            string coins = DbHelper.GetGameAndPlayerSettings("k_PlayerCoins", DbHelper.Tables.PlayerSettings);
            string keys = DbHelper.GetGameAndPlayerSettings("k_PlayerKeys", DbHelper.Tables.PlayerSettings);
            // The stored values must be integer strings; Int32.Parse throws otherwise, which ends
            // Start before the coroutine is started.
            PlayerPrefs.SetInt(PlayerPrefKeys.coins, Int32.Parse(coins));
            PlayerPrefs.SetInt(PlayerPrefKeys.keys, Int32.Parse(keys));
            StartCoroutine(WaitAndSendEvent());
        }
        else
        {
            PlatformManager.sharedInstance.TutorialPlatform.gameObject.SetActive(false);
        }
    }

    IEnumerator WaitAndSendEvent()
    {
        // WaitForSeconds counts scaled time, so time spent with Time.timeScale at 0 does not count
        // toward the 5 seconds.
        yield return new WaitForSeconds(5f);
        Stats.Statistics.CustomEventWithTime(Stats.Events.Start_Tutorial);
    }

    public static void SetShieldTutorialCompleated()
    {
        IsShieldTutorialCompleated = true;
    }

    /// <summary>
    /// Only the first call gets through until Open resets DoubleCall, so checkPointNumber drops by
    /// exactly one per checkpoint death.
    /// </summary>
    public static void Respawn()
    {
        if (DoubleCall)
            return;

        HideBonuses();
        Runner.PersonController.PlayerController.sharedInstance.DeadOnTutorial = true;
        checkPointNumber--;
        DoubleCall = true;
    }

    /// <summary>
    /// Restores normal time and destroys the tip last added by Open.
    /// </summary>
    public static void Close()
    {
        Time.timeScale = 1;
        Destroy(LastActive);
    }

    /// <summary>
    /// Both bonus methods use the array copied in Start, so they cannot be called before Start has
    /// run.
    /// </summary>
    public static void HideBonuses()
    {
        foreach (var item in _CollectTutorialBonuses)
        {
            item.gameObject.SetActive(false);
        }
    }

    public static void ResetBonuses()
    {
        foreach (var item in _CollectTutorialBonuses)
        {
            item.gameObject.SetActive(true);
            item.Reset();
        }
    }

    /// <summary>
    /// Shows the tip for the current checkpoint, so checkpoint 3 uses _Tips[2], and
    /// checkPointNumber must be 1 or more. The tip is added under the last child of the last child
    /// of the UI root and kept in LastActive for Close.
    /// </summary>
    public static void Open()
    {
        DoubleCall = false;
        var rootChildren = HelpScripts.GetChildren(GUIManager.sharedInstance.uiRoot.gameObject);
        var grandChildren = HelpScripts.GetChildren(rootChildren[rootChildren.Count - 1]);
        LastActive = NGUITools.AddChild(grandChildren[grandChildren.Count - 1], _Tips[checkPointNumber - 1].gameObject);
    }

    /// <summary>
    /// Puts Time.timeScale back to 1 on quit.
    /// </summary>
    void OnApplicationQuit()
    {
        Time.timeScale = 1;
    }
}
