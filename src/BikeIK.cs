/*
 * Holds the two hand targets that IKFocus pins the rider's hands to.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
[System.Serializable]
public class BikeIK
{
	public Transform RightHandTaraget;
	public Transform LeftHandTaraget;
}
