/*
 * Turns the ability tied to the selected bike skin on or off. TurnOnTurnOff maps
 * DataManager.playerState.CurrentBikeSkin to a method name and invokes the public method of that
 * name by reflection. Each such method records the ability in UsingAbility and subscribes or
 * unsubscribes DeActivate on AdditionalPossibilities.shared.deActivate. As a result, the shared
 * deactivation reaches this object only while an ability is on.
 */
using System.Collections.Generic;
using UnityEngine;

public class BikeAbility{

    /// <summary>
    /// Keys are bike skin indexes, and the values must match the method names below; skin 0 maps to
    /// an empty string, meaning no ability.
    /// </summary>
    private Dictionary<int, string> AbilitiesList = new Dictionary<int, string>(){
        {0, string.Empty },
        {1, "LongHighJump"},
        {2, "LongDoubleScore"},
        {3, "LongMagnet"},
        {4, "AdditionalCoins"},
		{5, "SecondLife"}
    };

	public string UsingAbility{ get; set; }

	public BikeAbility(){
		AdditionalPossibilities.shared.activate += Activate;
	}

	public void Activate()
	{
		TurnOnTurnOff(true);
	}

	public void DeActivate()
	{
		TurnOnTurnOff(false);
	}

	public void Improve(string name)
	{
	}

    private void TurnOnTurnOff(bool param)
    {
        var type = typeof(BikeAbility);
        var parametres = new object[] {param};
        // CurrentBikeSkin must be a key of AbilitiesList, because the dictionary indexer throws
        // KeyNotFoundException for any other index.
        var abilityName = AbilitiesList[DataManager.playerState.CurrentBikeSkin];
        if (string.IsNullOrEmpty(abilityName)) return;
        var method = type.GetMethod(abilityName);
        method.Invoke(this, parametres);
    }
	
	public void AdditionalCoins(bool param)
	{
		if (param)
		{
			UsingAbility = "AdditionalCoins";
            AdditionalPossibilities.shared.deActivate += DeActivate;

		}
		else
		{
            UsingAbility = string.Empty;
            AdditionalPossibilities.shared.deActivate -= DeActivate;
		}
	}

	public void LongMagnet(bool param)
	{
		if (param)
		{
			UsingAbility = "LongMagnet";
            AdditionalPossibilities.shared.deActivate += DeActivate;

		}
		else
		{ 
            AdditionalPossibilities.shared.deActivate -= DeActivate;
			UsingAbility = string.Empty;
		
		}
	}

	public void LongHighJump(bool param)
	{
		if (param)
		{
			UsingAbility = "LongHighJump";
            AdditionalPossibilities.shared.deActivate += DeActivate;

		}
		else
		{ 
            AdditionalPossibilities.shared.deActivate -= DeActivate;
			UsingAbility = string.Empty;
		
		}
	}
	
	public void LongDoubleScore(bool param)
	{
		if (param)
		{
			UsingAbility = "LongDoubleScore";
            AdditionalPossibilities.shared.deActivate += DeActivate;
		}
		else
		{
            AdditionalPossibilities.shared.deActivate -= DeActivate;
			UsingAbility = string.Empty;
		}
	}

	public void SecondLife(bool param)
	{
		if (param)
		{
			UsingAbility = "SecondLife";
		    // The flag is cleared at activation, so only a success reported while this ability is
		    // active triggers the respawn below.
		    AdditionalPossibilities.shared.AbilitySuccess = false;
            AdditionalPossibilities.shared.deActivate += DeActivate;
		}
		else
		{ 
			AdditionalPossibilities.shared.deActivate -= DeActivate;
			UsingAbility = string.Empty;
            // If AbilitySuccess was set while the ability was active, deactivation reports the
            // resurrection mission event, respawns the player and clears the flag again.
            if (AdditionalPossibilities.shared.AbilitySuccess)
            {
                Runner.Missions.MissionManager.CallEvent(Runner.Missions.MissionManager.EventBuyNResurrection);
                GameManager.TriggerGameRespawn();
                AdditionalPossibilities.shared.AbilitySuccess = false;
            }
		}
	}
}
