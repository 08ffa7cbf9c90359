/*
 * Scene-wide singleton that switches the current bike's ability on at the start of each play or
 * restart, and off when the save is discarded. BikeAbility subscribes its Activate to the activate
 * delegate when it is constructed. It adds its DeActivate to deActivate only while an ability is
 * on, so ActivateAllAbility and DeActivateAllAbility reach it through these delegates.
 */
using System;
using System.Collections.Generic;
using Runner.Missions;
using Runner.PersonController;
using UnityEngine;
using System.Linq;

public class AdditionalPossibilities : MonoBehaviour
{
	public static AdditionalPossibilities shared;
    public bool AfterUse;
    public Activate activate;
    public DeActivate deActivate;
	public bool AbilitySuccess;

    private BikeAbility bikeAbility;
	private PlayerAbility playerAbility;

    public List<KeyValuePair<string, string>> ListActiveAbility
    {
        get
        {
            return new List<KeyValuePair<string, string>>(){
        		new KeyValuePair<string, string>("bike", bikeAbility.UsingAbility),
        		new KeyValuePair<string, string>("player", playerAbility.UsingAbility)};
        }
    }

    // Bonuses Base values
    public float BaseItemBonusDuration = 5;
    public float BaseResurrectionChance = 100;
    public float BaseGoldBonus = 20;

    public void Awake()
    {
        // shared must be set before BikeAbility is constructed, because its constructor subscribes
        // through AdditionalPossibilities.shared.
        shared = this;
        bikeAbility = new BikeAbility();
        playerAbility = new PlayerAbility();
        
        GameManager.OnPlay += OnPlay;
        GameManager.OnDiscardSave += OnDiscardSave;
        GameManager.OnRestart += OnPlay;
        
        // The values from Settings replace the field initializers above at this point.
        BaseItemBonusDuration = Settings.settings.bonusSettings.BaseItemBonusDuration;
        BaseResurrectionChance = Settings.settings.bonusSettings.BaseResurrectionChance;
        BaseGoldBonus = Settings.settings.bonusSettings.BaseGoldBonus;
    }

    void OnPlay()
    {
        ActivateAllAbility();
    }

    void OnDiscardSave()
    {
        // This runs before DeActivateAllAbility, which clears UsingAbility. The bonus is CoinCount
        // × BaseGoldBonus × AdditionalCoinsProgress, rounded: 100 coins with a bonus of 0.5 and
        // progress 0.2 add 10 coins.
        if (ListActiveAbility.Where(x => x.Value == "AdditionalCoins").Count() > 0)
        {
            DataManager.playerState.AddCoinCount(Mathf.RoundToInt(DataManager.playerState.CoinCount * (BaseGoldBonus * DataManager.playerState.AdditionalCoinsProgress)));
        }
        DeActivateAllAbility();
    }

    public void ImproveAbility(string name, string type)
    {
    }

    public void ActivateAllAbility()
    {
		activate();
    }


    public void DeActivateAllAbility()
    {
        // deActivate is null while no ability is subscribed, for example after every ability has
        // been switched off.
        if (deActivate != null)
        {
            deActivate();
        }
    }

	public void ActivateAbility(string type)
	{
		// Type strings other than "bike" and "player" do nothing.
		switch(type)
		{
		case "bike":
			bikeAbility.Activate();
			break;
		case "player":
			playerAbility.Activate();
			break;
		}
	}

	public void DeActivateAbility(string type)
	{
		switch(type)
		{
		case "bike":
			bikeAbility.DeActivate();
			break;
		case "player":
			playerAbility.DeActivate();
			break;
		}
	}
}
