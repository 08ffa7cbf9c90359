/*
 * Player-side counterpart of BikeAbility; its Activate and DeActivate bodies are empty.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerAbility
{

	private Dictionary<int, string> AbilitiesList = new Dictionary<int, string>(){
	};

	public string UsingAbility{ get; set; }
	public void Activate()
	{
	}

	public void DeActivate()
	{
    }
}
