using UnityEngine;
using Runner.PersonController;

/// <summary>
/// On an obstacle's solid collider: the player's obstacle collider running into it is a crash.
/// IngoreDoubleCollisions is raised by the crash and lowered when the rider moves again, so a
/// crash is counted once even when several obstacles are hit.
/// </summary>
public class DeathCollisionScript : MonoBehaviour
{
	public static bool IngoreDoubleCollisions;

	void OnTriggerEnter(Collider other)
	{
		if (IngoreDoubleCollisions || other != CollisionManagmentStorage.sharedStorage().obstacleCollider)
		{
			return;
		}
		PlayerController.sharedInstance.OnDeathCollision(collider);
	}
}
