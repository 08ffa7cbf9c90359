/*
 * Clears the player's DeadOnTutorial flag when the player's collider passes through this trigger.
 */
using UnityEngine;
using Runner.PersonController;

public class PlayerRespawnDetected : MonoBehaviour
{
    void OnTriggerEnter(Collider collider)
    {
        if (collider == CollisionManagmentStorage.sharedStorage().playerCollider) {
			if (PlayerController.sharedInstance.DeadOnTutorial) {
				PlayerController.sharedInstance.DeadOnTutorial = false; 
			}
        }
    }
}
