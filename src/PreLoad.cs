using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.CrashLog;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Shared;

public class PreLoad : MonoBehaviour {
    public Image Background;
    public GameObject Advertising;
    
    public Image ProgressBar;

    public Text Tip;

    public static PreLoad shared;

    System.Collections.IEnumerator loadAsync(string levelName)
    {
        yield return new WaitForSeconds(3);
        var operation = Application.LoadLevelAsync(levelName);

        while (!operation.isDone) {
            yield return new WaitForFixedUpdate();
            if (operation.progress > 0.05f) {
                ProgressBar.fillAmount = operation.progress;
            }
        }
    }

    void Awake() {
        var tips = new List<String> {"Double tap to activate protection", "You can buy upgrades in the shop", "Open magic boxes to unlock unique characters", "The further you go, the better coin bonus you'll get", 
        "Always keep some wrenches in stash", "You can upgrade powerups in the shop", "There’s a lot of characters, try them all", "You can skip hard missions for some coins"};
        Tip.text = tips[UnityEngine.Random.Range(0, tips.Count)];
        CrashReporting.Init("YOUR_CRASH_REPORTING_APP_ID", HelpScripts.AppSettings.Version, SystemInfo.deviceUniqueIdentifier);
        DontDestroyOnLoad(Advertising);
        shared = this;
        #if UNITY_ANDROID
        Assets.Scripts.Shared.HideAndroidSystemUI.DisableNavUI();
        #endif
	}

    public void LoadMainScene() {
        StartCoroutine(loadAsync("GameScene"));
    }
}
