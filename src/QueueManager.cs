/*
 * Runs a cooldown queue of pop-ups and falls back to full-screen ads when none is ready. Start
 * keeps the items flagged NormalQueue as the regular set and hooks each item's decrement to the
 * static updateCoolDown event. UpdateCoolDownForAll first lets GetTop show the highest-priority
 * ready item and then decrements every hooked cooldown. When no regular item is ready,
 * AsyncCallInterstitial shows a cached ad or requests one; the cached flag is set by the ad
 * handler's callback. A five-minute timer zeroes the rate pop-up's cooldown once and then stops.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


public class QueueManager : MonoBehaviour
{
    /// <summary>
    /// Milliseconds, as System.Timers.Timer expects: 5 × 60 × 1000 = 300000.
    /// </summary>
    private const double interval5Minutes = 5 * 60 * 1000;

    public delegate void UpdateCoolDown();

    public static event UpdateCoolDown updateCoolDown;

    public List<QueueObject> Items;

    public static System.Timers.Timer checkForTime;

    /// <summary>
    /// Static copy of Items so the static lookups by name can reach the list set in the Inspector;
    /// it stays null until Start runs.
    /// </summary>
    static List<QueueObject> _items = null;
    //Awake - this runs the moment the object is loaded, before Start() - should be used for initial object setup
    public static QueueManager shared;

    void Awake()
    {
        // UpdateCoolDownForAll goes through this instance, so it cannot run before Awake has set
        // it.
        shared = this;
    }

    private List<QueueObject> RegularItem;
    void Start()
    {
        RegularItem = new List<QueueObject>();
        _items = Items;
        foreach (QueueObject item in Items)
        {
            if (item.NormalQueue)
            {
                updateCoolDown += item.updateCoolDown;
                RegularItem.Add(item);
            }
        }
        checkForTime = new System.Timers.Timer(QueueManager.interval5Minutes);
        checkForTime.Elapsed += checkForTime_Elapsed;
        // AutoReset is on, but the handler stops the timer on its first elapse, so the rate pop-up
        // is forced only once.
        checkForTime.Enabled = true;
        checkForTime.AutoReset = true;
        SingletonMonoBehaviour<AdHandler>.Instance.LoadFullScreenAd(10000);
        SingletonMonoBehaviour<AdHandler>.Instance.InterstitialCached += CashDone;
        SingletonMonoBehaviour<AdHandler>.Instance.InterstitialListenerAction += ADInterstitialMessage;
        SingletonMonoBehaviour<AdHandler>.Instance.SetBannerVisibility(false);
    }

    void ADInterstitialMessage(string msg)
    {
        // Touch is blocked when a message contains the show marker, and any other message turns it
        // back on.
        if (msg.Contains("CHARTBOOST_SHOW"))
            GameInputManager.TurnOffTouch(true);
        else
            GameInputManager.TurnOffTouch(false);

    }

    void CashDone()
    {
        _interstitialHaveCached = true;
    }

    void checkForTime_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
    {
        AsyncCallRatePopUp();
    }
    public void GetTop()
    {
        // Ready means a cooldown of exactly zero and not disabled by an earlier Show that returned
        // false.
        List<QueueObject> QueueQuery = RegularItem.Where(x => x.CoolDownValue == 0 && !x.disabled).ToList();
        int count = QueueQuery.Count;
        if (count == 0)
        {
            AsyncCallInterstitial();
            return;
        }
        if (count > 1)
        {
            // OrderByDescending is stable, so items with equal priority keep their list order and
            // the first one wins.
            QueueQuery = QueueQuery.OrderByDescending(x => x.Priority).ToList();
        }
        QueueQuery[0].Show();
        // UpdateCoolDownForAll decrements right after GetTop, so a CoolDown of 3 drops to 2 in the
        // same call and the item is shown again on the third call after that.
        QueueQuery[0].ResetCoolDown();
    }
    public static void UpdateCoolDownForAll()
    {
        // Selection runs before the decrement, so an item that reaches zero in this call is shown
        // only on the next one.
        shared.GetTop();
        if (updateCoolDown != null && updateCoolDown.GetInvocationList().Length > 0)
        {
            updateCoolDown();
        }
    }
    public static void UpdateCoolDownFor(string name)
    {
        // First throws if no item has this name; this path decrements and shows the item whether
        // or not it is in the regular set.
        QueueObject QueueQuery = _items.First(x => x.Name == name);
        QueueQuery.updateCoolDown();
        if (QueueQuery.CoolDownValue == 0)
        {
            QueueQuery.Show();
            QueueQuery.ResetCoolDown();
        }
    }
    public static void AsyncCallRatePopUp()
    {
        QueueObject QueueQuery = _items.First(x => x.Name == "showRateItPopUp");
        // Zero makes it eligible for GetTop only if it is flagged NormalQueue; UpdateCoolDownFor
        // reaches it either way.
        QueueQuery.CoolDownValue = 0;
        checkForTime.Stop();
    }
    public static void AsyncCallFacebookPopUp()
    {
        QueueObject QueueQuery = _items.First(x => x.Name == "showFacebookPopUp");
        QueueQuery.CoolDownValue = 0;
    }

    IEnumerator DisableTouchWhenWaitingAds()
    {
        GameInputManager.TurnOffTouch(true);
        yield return new WaitForSeconds(2);
        GameInputManager.TurnOffTouch(false);
    }


    public static bool IngoreUpdateAfterClosePopUp = false;
    public static bool _interstitialHaveCached = false;



    public static void AsyncCallInterstitial()
    {
        // Ads are skipped only when the AllowAD player setting reads "0"; any other value allows
        // them.
        bool allowAD = DbHelper.GetGameAndPlayerSettings("AllowAD", DbHelper.Tables.PlayerSettings) != "0";
        if (allowAD)
        {
            if (_interstitialHaveCached)
            {
                SingletonMonoBehaviour<AdHandler>.Instance.ShowFullScreenAd();
                // With the flag cleared, later calls only request loads until CashDone reports the
                // new ad cached.
                _interstitialHaveCached = false;
                SingletonMonoBehaviour<AdHandler>.Instance.LoadFullScreenAd(10000);
            }
            else
            {
                SingletonMonoBehaviour<AdHandler>.Instance.LoadFullScreenAd(10000);
            }
        }
    }
}

[System.Serializable]
public class QueueObject
{
    public int CoolDownValue;
    public string Name;
    public int Priority;
    public int CoolDown;
    public bool NormalQueue;
    public bool disabled;

    public void Show()
    {
        System.Type type = typeof(GUIManager);
        object[] parameters = new object[1];
        // Name must match a public static method of GUIManager taking one argument; the null
        // target works only for static methods.
        System.Reflection.MethodInfo info = type.GetMethod(Name);
        info.Invoke(null, parameters);

        // Element 0 of the argument array is read back after the call; a false result disables the
        // item so GetTop skips it from then on.
        disabled = !((bool)parameters[0]);
    }

    public void updateCoolDown()
    {
        if (CoolDownValue > 0)
            CoolDownValue--;
    }


    public void ResetCoolDown()
    {
        // Adds CoolDown to the current value; with a CoolDown of zero or less nothing changes and
        // the item stays ready.
        for (int i = 0; i < CoolDown; i++)
            CoolDownValue++;
    }
}
