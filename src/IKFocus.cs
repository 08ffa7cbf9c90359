/*
 * Pins the rider's hands to the bike's targets through Animator IK, and evens out the physics
 * bodies under this object at startup. IKActive and BikeIKPoints are static, so every instance
 * shares them. PlayerAnimationController turns IKActive on and off. BikeIKPoints must be set
 * before IKActive becomes true.
 */
using UnityEngine;

public class IKFocus : MonoBehaviour
{
	public static bool IKActive = false;
	public static BikeIK BikeIKPoints;
	Animator playerAnimator;

	void Awake ()
	{
		playerAnimator = GetComponent<Animator> ();

		// Every child rigidbody gets the mean mass with its fraction cut off. For example, masses
		// 3, 4 and 6 give 13 / 3 = 4.33, so each body gets mass 4. With no rigidbodies, the second
		// loop has nothing to set.
		float mass = 0;
		Rigidbody[] rigds = GetComponentsInChildren<Rigidbody>();
		foreach (Rigidbody r in rigds)
		{
			mass += r.mass;
		}
		mass = mass/rigds.Length;
		mass = (int)mass;

		foreach (Rigidbody r in rigds)
		{
			r.mass = mass;
			r.collisionDetectionMode = CollisionDetectionMode.Discrete;
		}

		Joint[] joints = GetComponentsInChildren<Joint>();
		foreach (Joint j in joints)
		{
			// Lets bodies joined to each other collide.
			j.enableCollision = true;
		}
	}

	public void UpdateIK ()
	{
		// Weights of 1 fully override the animated hand pose. The else branch sets weights to 0,
		// which hands control back to the clip.
		if (IKActive)
		{
			// Instant IK positioning
			playerAnimator.SetIKPositionWeight (AvatarIKGoal.RightHand, 1);
			playerAnimator.SetIKRotationWeight (AvatarIKGoal.RightHand, 1);
			playerAnimator.SetIKPosition (AvatarIKGoal.RightHand, BikeIKPoints.RightHandTaraget.position);
			playerAnimator.SetIKRotation (AvatarIKGoal.RightHand, BikeIKPoints.RightHandTaraget.rotation);
			
			playerAnimator.SetIKPositionWeight (AvatarIKGoal.LeftHand, 1);
			playerAnimator.SetIKRotationWeight (AvatarIKGoal.LeftHand, 1);
			playerAnimator.SetIKPosition (AvatarIKGoal.LeftHand, BikeIKPoints.LeftHandTaraget.position);
			playerAnimator.SetIKRotation (AvatarIKGoal.LeftHand, BikeIKPoints.LeftHandTaraget.rotation);
		}
		else
		{
			// Instant disable IK positioning
			playerAnimator.SetIKPositionWeight (AvatarIKGoal.LeftHand, 0);
			playerAnimator.SetIKRotationWeight (AvatarIKGoal.LeftHand, 0);

			playerAnimator.SetIKPositionWeight (AvatarIKGoal.RightHand, 0);
			playerAnimator.SetIKRotationWeight (AvatarIKGoal.RightHand, 0);


		}
	}

	/// <summary>
	/// Unity calls this during the IK pass of the animator's layers, and that is the only time IK
	/// goals can be set.
	/// </summary>
	void OnAnimatorIK()
	{

		if (playerAnimator) {
			UpdateIK();
		}
	}
}
