using System.ComponentModel;
using System.Linq;
using Runner.InAppPurchase;
using Runner.Music;
using UnityEngine;

/// <summary>
/// A pre-run boost button shown on the game HUD for the first seconds of a run. Tapping it uses an
/// owned boost, or pays its price in coins or wrenches, or, when those are short, offers to buy
/// the currency; a bought boost stays on screen until the run ends. Subclasses apply the effect in
/// EnableBonus and remove it in DisableBonus.
/// </summary>
public class BaseForBoostItems : MonoBehaviour
{
    public enum BonusOnScreenPosition
    {
        LEFT,
        RIGHT
    }

    /// <summary>
    /// Which of BonusManager.BoostList this button sells.
    /// </summary>
    public Bonus.TypeOfBonus bonusType;

    /// <summary>
    /// Distance of the button from the middle of its widget.
    /// </summary>
    public float sideOffset = 200f;

    public UIButton btnBoost;
    public UILabel labelAmount;
    public UILabel labelCost;

    [HideInInspector]
    public bool isBuyed;

    public Bonus Bonus
    {
        get { return BonusManager.shared.BoostList.First(x => x.BonusType == bonusType); }
    }

    public void SetBonusOnScreenPosition(GameObject parent, BonusOnScreenPosition position)
    {
        transform.parent = parent.transform;
        transform.localPosition = new Vector3(position == BonusOnScreenPosition.LEFT ? -sideOffset : sideOffset, 0f, 0f);
    }

    public void ShowBonus()
    {
        gameObject.SetActive(true);
        labelAmount.text = Bonus.Amount.ToString();
        labelCost.text = Bonus.Cost.ToString();
        UIEventListener.Get(btnBoost.gameObject).onClick += OnBtnBoostClick;
    }

    public void HideBonus()
    {
        UIEventListener.Get(btnBoost.gameObject).onClick -= OnBtnBoostClick;
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Called by BonusManager once the boost is paid for. BonusManager disables it again at the
    /// end of the run and then clears its list, so DisableBonus must not touch that list.
    /// </summary>
    public virtual void EnableBonus()
    {
        isBuyed = true;
        UIEventListener.Get(btnBoost.gameObject).onClick -= OnBtnBoostClick;
        btnBoost.isEnabled = false;
        labelAmount.text = Bonus.Amount.ToString();
        BonusManager.shared.AllActiveBonus.Add(this);
    }

    public virtual void DisableBonus()
    {
        isBuyed = false;
    }

    private void OnBtnBoostClick(GameObject sender)
    {
        SoundsManager.PlaySoundButtonClick();
        if (BonusManager.shared.TryActivate(this))
        {
            SoundsManager.PlaySoundGetSomething();
            return;
        }
        // Not enough coins or wrenches: the missing currency is offered for real money, and the
        // quick boosts stay open while the purchase runs.
        BonusManager.shared.PaymentProcess = true;
        PurchaseManager.PropertyChanged += PropertyChanged;
        if (!BonusManager.shared.RealMoneyPayment(Bonus.Cost, Bonus.CurrencyType))
        {
            PurchaseManager.PropertyChanged -= PropertyChanged;
            BonusManager.shared.PaymentProcess = false;
        }
    }

    /// <summary>
    /// The purchase result arrives as the property name "True"; the boost is then paid with the
    /// currency just bought.
    /// </summary>
    private void PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        PurchaseManager.PropertyChanged -= PropertyChanged;
        BonusManager.shared.PaymentProcess = false;
        if (e.PropertyName == "True")
        {
            BonusManager.shared.TryPayment(this);
        }
    }
}
