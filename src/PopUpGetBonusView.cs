/*
 * Runs a timed in-run offer to buy the Multi Boost. While the panel is active, a progress bar
 * drains from full to empty over _time seconds, and at zero the panel slides out. Enabling the
 * panel slides it in and hooks it to the game's pause, death, resume, respawn, finish and restart
 * events through static handlers that reach the live panel via Instance. Buying checks the balance
 * first. If funds are short, the game is frozen and the not-enough-money dialog's callbacks are
 * pointed here; an accepted fast purchase reports back through PropertyChanged before Buy spends
 * the currency.
 */
using System.ComponentModel;
using Runner;
using Runner.CollectedObjects;
using Runner.InAppPurchase;
using Runner.Music;
using Runner.PersonController;
using Runner.UI;
using UnityEngine;

public class PopUpGetBonusView : MonoBehaviour
{
    /// <summary>
    /// Set to the most recently enabled panel; the static event handlers act on it.
    /// </summary>
    public static PopUpGetBonusView Instance;

    public TweenPosition TweenPosition;
	public UIProgressBar Indicate;
				 
    private static TweenPosition _tweenPosition;
	/// <summary>
	/// When true, Update leaves the timer alone: set while hidden by a pause, after a purchase and
	/// once the timer runs out.
	/// </summary>
	private static bool _stopUpdate;
	private int _cost = 1;
	private float _timeLeft = 10;
    private float _time = 10;
    /// <summary>
    /// Cleared once the offer is finished or hidden for good, so a later resume does not show it
    /// again.
    /// </summary>
    private static bool ShowTime;

	/// <summary>
	/// Price chosen in ActivateBonuses and spent by Buy, directly or after a fast purchase.
	/// </summary>
	private WhatUserWant saleWish;


	private void OnEnable()
	{
        Instance = this;
        ShowTime = true;

        _tweenPosition = TweenPosition;
        // Drops any finish callback still attached from an earlier hide, so it cannot deactivate
        // the panel when this slide-in ends.
        _tweenPosition.onFinished.Clear();
        _stopUpdate = false;

        Indicate.value = 0f;
        _timeLeft = _time;

        _stopUpdate = false;
        StartInvokeShowingMissionDone();


        // Pause or death hides the offer and resume or respawn shows it again; finish or restart
        // removes it. A resume enables it again, so the handlers are taken off before they are
        // added.
        GameManager.OnPause -= OnPause;
        GameManager.OnPlayerDead -= OnPause;
        GameManager.OnResume -= OnResume;
        GameManager.OnRespawn -= OnResume;
        GameManager.OnGameFinished -= OnFinished;
        GameManager.OnRestart -= OnFinished;
        GameManager.OnPause += OnPause;
        GameManager.OnPlayerDead += OnPause;
        GameManager.OnResume += OnResume;
        GameManager.OnRespawn += OnResume;
        GameManager.OnGameFinished += OnFinished;
        GameManager.OnRestart += OnFinished;
    }

    /// <summary>
    /// Hides the panel at once and unhooks every game event; with ShowTime false, no later resume
    /// brings it back.
    /// </summary>
    private void OnFinished()
    {
        ShowTime = false;

        gameObject.SetActive(false);
        GameManager.OnPause -= OnPause;
        GameManager.OnPlayerDead -= OnPause;
        GameManager.OnResume -= OnResume;
        GameManager.OnRespawn -= OnResume;
        GameManager.OnGameFinished -= OnFinished;
        GameManager.OnRestart -= OnFinished;
        _tweenPosition.PlayReverse();
    }

    /// <summary>
    /// Refills the timer; the bar reads empty until the next Update recomputes it.
    /// </summary>
    public void ResetTime()
    {
        Indicate.value = 0f;
        _timeLeft = _time;
    }
	
	/// <summary>
	/// Time.deltaTime is scaled, so the timer stands still while Time.timeScale is 0. With _time
	/// 10, after 2.5 seconds _timeLeft is 7.5 and the bar 0.75; at 0 or below the timer stops and
	/// the panel slides out once.
	/// </summary>
	private void Update()
	{
		if (!_stopUpdate)
		{
			_timeLeft -= Time.deltaTime;
			Indicate.value = _timeLeft/ _time;
            if (Indicate.value <= 0f)
			{
			    _stopUpdate = true;
				HideButton();
			}
		}
	}

	/// <summary>
	/// Static because it is registered on static GameManager events; shows the panel again only
	/// while the offer is still live.
	/// </summary>
	private static void OnResume()
    {
        if (ShowTime)
        {
            ChangeVisibleState(true);
        }
	}

	private static void OnPause()
    {
        ChangeVisibleState(false);
	}
	
	public void StartInvokeShowingMissionDone()
    {
        _tweenPosition.PlayForward();
	}

    /// <summary>
    /// The coin price wins when nonzero. A Multi Boost costing 0 coins and 3 keys is charged as 3
    /// wrenches.
    /// </summary>
    public void ActivateBonuses()
    {
        var multiBoost = Settings.settings.coinsPurchaseSettings.Boosts.Find(x => x.Name == "Multi Boost");
        if (multiBoost.CostInCoins != 0)
        {
            saleWish = new WhatUserWant(multiBoost.CostInCoins, Bonus.TypeOfCurrency.COINS);
        }
        else
        {
            saleWish = new WhatUserWant(multiBoost.CostInKeys, Bonus.TypeOfCurrency.WRENCHES);
        }

        // Short of funds: time is frozen, the pause view is suppressed, and the dialog's callbacks
        // are replaced by plain assignment with this panel's handlers.
        if (!DataManager.playerState.CanDecrease(saleWish))
        {
            GameManager.IgnorePauseView = true;
            Time.timeScale = 0;

            NotEnoughMoneyCotroller.OnButtonYesClick = onButtonMoneyYesClick;
            NotEnoughMoneyCotroller.OnButtonNoClick = onButtonMoneyNoClick;

            return;
        }
        Buy();
    }

    /// <summary>
    /// Accepting hands the price to a fast purchase and waits for PurchaseManager.PropertyChanged;
    /// time stays frozen until that answer arrives.
    /// </summary>
    void onButtonMoneyYesClick()
    {
        NotEnoughMoneyCotroller.OnButtonYesClick -= onButtonMoneyYesClick;
        NotEnoughMoneyCotroller.OnButtonNoClick -= onButtonMoneyNoClick;
        PurchaseManager.PropertyChanged += PropertyChanged;
        PurchaseManager.FastPurchase(saleWish, PurchaseMethod.SEMIBUY);
        NotEnoughMoneyCotroller.ControllerInstance.Close();
    }

    /// <summary>
    /// Declining restores normal time and clears input. The offer timer was only held by the frozen
    /// time, so it now carries on.
    /// </summary>
    void onButtonMoneyNoClick()
    {
        GameInputManager.ResetInput();
        Time.timeScale = 1;

        NotEnoughMoneyCotroller.OnButtonYesClick -= onButtonMoneyYesClick;
        NotEnoughMoneyCotroller.OnButtonNoClick -= onButtonMoneyNoClick;

        NotEnoughMoneyCotroller.ControllerInstance.Close();
    }

    void PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // PropertyName carries the purchase result as text, and "True" means the fast purchase
        // succeeded. The handler unsubscribes after one answer.
        if (e.PropertyName == "True")
        {
            Buy();
        }
        else
        {
            // Unpaid, play goes on as after declining.
            Time.timeScale = 1;
        }
        PurchaseManager.PropertyChanged -= PropertyChanged;
    }

    /// <summary>
    /// Spends the price in the chosen currency, starts the Multi Boost effect and slides the panel
    /// out. Setting _stopUpdate first keeps the timer from hiding the panel a second time.
    /// </summary>
    private void Buy()
    {
        _stopUpdate = true;
        SoundsManager.PlaySoundSuperBonus();
        PlayerController.sharedInstance.PlayMultiBoostEffect();
        Time.timeScale = 1;
        if (saleWish.Type == Bonus.TypeOfCurrency.WRENCHES)
        {
            DataManager.playerState.DecreaseKeyCountInShop(saleWish.Count);
        }
        else
        {
            DataManager.playerState.DecreaseCoinCountInShop(saleWish.Count);
        }
        CollectedObjectsManager.sharedManager().OnMultyBonusCollect();
        HideButton();
        Stats.Statistics.CustomEvent(Stats.Events.Activate_MultiBoost);
    }

    /// <summary>
    /// Showing the panel restarts the timer and hiding it stops the timer, which keeps the two in
    /// step.
    /// </summary>
    private static void ChangeVisibleState(bool param)
    {
        _stopUpdate = !param;
        Instance.gameObject.SetActive(param);

    }

    /// <summary>
    /// Restores normal time and the pause view, unhooks the game events and slides the panel out;
    /// the panel is deactivated only when the reverse tween ends.
    /// </summary>
    private void HideButton()
    {
        Time.timeScale = 1;
        GameManager.IgnorePauseView = false;

        _tweenPosition.AddOnFinished(() =>
            {
                _tweenPosition.onFinished.Clear();
                ShowTime = false;
                gameObject.SetActive(false);
                // OnEnable overwrites these values with _time and false the next time the panel is
                // shown.
                _timeLeft = 5;
                _stopUpdate = false;
                _tweenPosition.onFinished.Clear();
            }
        );


        GameManager.OnPause -= OnPause;
        GameManager.OnPlayerDead -= OnPause;
        GameManager.OnResume -= OnResume;
        GameManager.OnRespawn -= OnResume;
        GameManager.OnGameFinished -= OnFinished;
        GameManager.OnRestart -= OnFinished;
        _tweenPosition.PlayReverse();
    }


}
