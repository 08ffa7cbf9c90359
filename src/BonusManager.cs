/*
 * Scene singleton that owns the boost catalog and decides how a boost gets turned on: spend one
 * owned unit if the stored count is positive, otherwise pay its price in coins or wrenches. Prices
 * come from the loaded settings, and stock lives in the database through each Bonus's Amount. Game
 * events clear the run's active boosts and the rune list. Awake publishes the instance as shared
 * for Start and other classes; Start builds the MagicBox, so settings must be loaded by then.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Runner.InAppPurchase;
using UnityEngine;

public class BonusManager : MonoBehaviour
{
	public List<RewardCharacter> RewardCharacters = new List<RewardCharacter>();

	public MagicBox magicBox;

	public const int additionalMultiplerCount = 5;

	public List<string> ActiveRuneObjects = new List<string>();

	public bool AllowForShow = true;

	public bool TakeBox;

	[HideInInspector]
	public List<BaseForBoostItems> BoostInScene = new List<BaseForBoostItems>();

	[HideInInspector]
	public List<BaseForBoostItems> AllActiveBonus = new List<BaseForBoostItems>();

	public BaseForBoostItems[] ScreenBoostList;

	public Bonus[] BoostList;

	public static BonusManager shared;

	[HideInInspector]
	public bool PaymentProcess;

	/// <summary>
	/// Blocks showing for the given seconds, 5 by default; an overlapping second start lets the
	/// first one re-enable showing when it ends.
	/// </summary>
	private IEnumerator cooldownForBonus(int time = 5)
	{
		AllowForShow = false;
		yield return new WaitForSeconds(time);
		AllowForShow = true;
	}

	public void ClearBonusStack()
	{
		if (ActiveRuneObjects.Contains("Box"))
		{
			ActiveRuneObjects.Clear();
			ActiveRuneObjects.Add("Box");
		}
		else
		{
			ActiveRuneObjects.Clear();
		}
	}

	public void ResetMagicBox()
	{
		ActiveRuneObjects.Clear();
		shared.TakeBox = false;
	}

	public void StartCoolDown()
	{
		StartCoroutine(cooldownForBonus());
	}

	public GameObject GetRandomBonus()
	{
		int randomIndex = 0;

		int attempt = 0;
		int attemps = 100;
		// Up to 99 draws look for a boost not yet in the scene; if every one is taken, the last
		// draw is used anyway and added again. Indices span BoostList but index ScreenBoostList,
		// so ScreenBoostList must be at least as long and in the same order.
		while (++attempt < attemps)
		{
			randomIndex = UnityEngine.Random.Range(0, BoostList.Length);
			if (!BoostInScene.Contains(ScreenBoostList[randomIndex]))
			{
				break;
			}
		}

		BoostInScene.Add(ScreenBoostList[randomIndex]);
		return ScreenBoostList[randomIndex].gameObject;
	}

	private void Awake()
	{
		shared = this;
	}

	private void Start()
	{
		RewardCharacters.Add(new RewardCharacter{Name = "Carl", PartName = "Police Badge"});
		RewardCharacters.Add(new RewardCharacter{Name = "Barry", PartName = "Gamepad"});

		// RewardCharacters must be filled first: the MagicBox constructor looks up each collection
		// reward's character, and a failed lookup drops that reward.
		magicBox = new MagicBox();
		PaymentProcess = false;

		GameManager.OnDiscardSave += OnDiscardSave;
		GameManager.OnGameFinished += OnDiscardSave;
		GameManager.OnAppQuit += OnAppQuit;
		GameManager.OnPlay += ResetMagicBox;
		GameManager.OnRestart += ResetMagicBox;
		GameManager.OnRespawn += ClearBonusStack;

		UpdateBonusPrices();
	}

	/// <summary>
	/// Sets the pre-start bonus prices from the settings; a settings download calls it again.
	/// </summary>
	public void UpdateBonusPrices()
	{
		// Bonuses are matched to settings by enum name; ones without an entry keep their inspector
		// price. A nonzero coin price wins, else the key price is charged in wrenches, e.g.
		// CostInCoins 0, CostInKeys 3 gives 3 wrenches.
		foreach (var item in BoostList)
		{
			var bonus = item;
			var settingsBonus = Settings.settings.coinsPurchaseSettings.PreStartBonuses.Find(x => x.Name == bonus.BonusType.ToString());
			if (settingsBonus != null)
			{
				if (settingsBonus.CostInCoins != 0)
				{
					item.CurrencyType = Bonus.TypeOfCurrency.COINS;
					item.Cost = settingsBonus.CostInCoins;
				}
				else
				{
					item.CurrencyType = Bonus.TypeOfCurrency.WRENCHES;
					item.Cost = settingsBonus.CostInKeys;
				}
			}
		}
		
	}

	private bool CheckBonusAmount(BaseForBoostItems boost)
	{
		return boost.Bonus.Amount > 0;
	}

	private bool CheckAmountOfCurrencyForBonus(BaseForBoostItems boost)
	{
		return boost.Bonus.CurrencyType == Bonus.TypeOfCurrency.COINS
			? DataManager.playerState.CoinCountTotal >= boost.Bonus.Cost
			: DataManager.playerState.KeyCount >= boost.Bonus.Cost;
	}

	public bool TryActivate(BaseForBoostItems boost)
	{
		// Owned stock is spent before any currency: with Amount 2 the call stores 1 and pays
		// nothing; with Amount 0 it falls through to TryPayment.
		if (CheckBonusAmount(boost))
		{
			Decrease(boost);
			boost.EnableBonus();
			return true;
		}

		if (TryPayment(boost))
		{
			return true;
		}

		return false;
	}

	public bool TryPayment(BaseForBoostItems boost)
	{
		if (CheckAmountOfCurrencyForBonus(boost))
		{
			Payment(boost);
			boost.EnableBonus();
			return true;
		}
		return false;
	}

	private void Payment(BaseForBoostItems boost)
	{
		// COLLECT matches no case, so such a boost is enabled without deducting anything.
		switch (boost.Bonus.CurrencyType)
		{
			case Bonus.TypeOfCurrency.COINS:
				DataManager.playerState.DecreaseCoinCount(boost.Bonus.Cost);
				break;
			case Bonus.TypeOfCurrency.WRENCHES:
				DataManager.playerState.DecreaseKeyCount(boost.Bonus.Cost);
				break;
		}
	}

	public bool RealMoneyPayment(int Cost, global::Bonus.TypeOfCurrency type)
	{
		WhatUserWant purchase = new WhatUserWant
		{
			Count = Cost,
			Type = type
		};
		return PurchaseManager.FastPurchase(purchase, PurchaseMethod.SEMIBUY);
	}

	private void Decrease(BaseForBoostItems boost)
	{
		// Reads the stored count and saves it minus one, e.g. 3 becomes 2.
		boost.Bonus.Amount--;
	}

	public void Increase(BaseForBoostItems boost)
	{
		boost.Bonus.Amount++;
	}

	private void OnDiscardSave()
	{
		foreach (var bonus in AllActiveBonus)
		{
			bonus.DisableBonus();
		}
		AllActiveBonus.Clear();
		BoostInScene.Clear();
	}

	private void OnAppQuit()
	{
		// Same teardown as OnDiscardSave, but skipped entirely, BoostInScene included, when no
		// boost is active.
		if (shared.AllActiveBonus.Count > 0)
		{
			foreach (var bonus in AllActiveBonus)
			{
				bonus.DisableBonus();
			}
			AllActiveBonus.Clear();
			BoostInScene.Clear();
		}
	}

	public void AddStartBoostPackage()
	{
		// Sets rather than adds: each of the three consumable boosts ends at exactly 5 whatever
		// was stored; NONE and MagicBox are skipped, and First throws if BoostList lacks one of
		// the three kinds.
		foreach (global::Bonus.TypeOfBonus bonus in Enum.GetValues(typeof(global::Bonus.TypeOfBonus)))
		{
			if (bonus == global::Bonus.TypeOfBonus.NONE
				|| bonus == global::Bonus.TypeOfBonus.MagicBox)
				continue;
			if (bonus == global::Bonus.TypeOfBonus.MotoFuel)
				shared.BoostList.First(x => x.BonusType == bonus).Amount = 5;
			if (bonus == global::Bonus.TypeOfBonus.AdditionalScore)
				shared.BoostList.First(x => x.BonusType == bonus).Amount = 5;
			if (bonus == global::Bonus.TypeOfBonus.DoubleCoin)
				shared.BoostList.First(x => x.BonusType == bonus).Amount = 5;
		}
		DataManager.playerState.AddCoinCount(5000);
		DataManager.playerState.AddKeyCount(20);
	}
}
