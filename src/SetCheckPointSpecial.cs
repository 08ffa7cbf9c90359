/*
 * When the player's collider enters this trigger and the player has not died on the tutorial, this
 * advances the tutorial checkpoint counter and disables each listed wall's collider.
 */
using UnityEngine;
using Runner;

public class SetCheckPointSpecial : MonoBehaviour
{
    public GameObject[] Walls;

	void OnTriggerEnter(Collider collider)
	{
		if (collider == CollisionManagmentStorage.sharedStorage().playerCollider && !Runner.PersonController.PlayerController.sharedInstance.DeadOnTutorial)
		{
			TutorialManager.checkPointNumber++;
            foreach (var wall in Walls)
            {
                wall.collider.enabled = false;
            }
		}
	}
}
