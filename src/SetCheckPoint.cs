/*
 * Advances the tutorial checkpoint count when the player passes this trigger, unless the player
 * died during the tutorial.
 */
using UnityEngine;

using Runner.PersonController;
public class SetCheckPoint : MonoBehaviour
{

    void OnTriggerEnter(Collider collider)
    {
        if (collider == CollisionManagmentStorage.sharedStorage().playerCollider && !PlayerController.sharedInstance.DeadOnTutorial)
        {
            TutorialManager.checkPointNumber++;
        }
    }
}
