using UnityEngine;
using Runner.PersonController;
using Runner.Missions;
using Runner.Music;
using Runner.CollectedObjects;
using Runner.UI;

/// <summary>
/// On a rune pick-up (the spawner's bonuses, the coin-bag prize and the tutorial's bonuses), beside
/// its trigger collider. When the player's collider enters, the rune is taken and hidden. What it
/// gives follows the rune's name, the names CollectedObjectsManager weighs: BonusDoubleScore,
/// BonusHightJump, BonusMagnet, Key, Box, MultiBoost; the coin bag is the RuneObjectPrizeCoins.
/// </summary>
public class CollectedObjectCollisionListener : MonoBehaviour
{
	private bool isCollected;

	void OnTriggerEnter(Collider other)
	{
		if (isCollected || other != CollisionManagmentStorage.sharedStorage().playerCollider)
		{
			return;
		}
		isCollected = true;

		RuneObject rune = GetComponentInParent<RuneObject>();
		if (rune is RuneObjectPrizeCoins)
		{
			PrizeCoins.SendCollectPrizeEvent();
		}
		else
		{
			string runeName = rune.name.Replace("(Clone)", string.Empty);
			Collect(runeName);
			// The rune can be placed again; a taken box stays listed so one box comes per run.
			if (runeName != "Box")
			{
				BonusManager.shared.ActiveRuneObjects.Remove(runeName);
			}
		}
		SoundsManager.PlaySoundGetBonus();
		gameObject.SetActive(false);
	}

	void Collect(string runeName)
	{
		switch (runeName)
		{
			case "BonusDoubleScore":
				CollectBonus(BonusType.DoubleScore);
				break;
			case "BonusHightJump":
				CollectBonus(BonusType.HighJump);
				break;
			case "BonusMagnet":
				CollectBonus(BonusType.Magnet);
				break;
			case "Key":
				DataManager.playerState.IncreaseKeyCount(1);
				MissionManager.CallEvent(MissionManager.EventCollectKey);
				break;
			case "Box":
				BonusManager.shared.magicBox.BoxAmount++;
				break;
			case "MultiBoost":
				GamePlayViewController.ActiveMultyBonusButton();
				break;
		}
	}

	void CollectBonus(BonusType type)
	{
		MissionManager.CallEvent(MissionManager.EventCollectBonus);
		CollectedObjectsManager.sharedManager().SetBonusActiveState(type, true);
	}

	public void Reset()
	{
		isCollected = false;
	}
}
