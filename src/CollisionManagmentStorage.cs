/*
 * Holds the scene's player and obstacle colliders on one shared instance set in Awake, and hands
 * out the player's PlayerController as the collision listener.
 */
using UnityEngine;
using Runner.PersonController;

public class CollisionManagmentStorage : MonoBehaviour {
	public Collider playerCollider;
	public Collider obstacleCollider;
	protected static CollisionManagmentStorage _sharedStorage;

	public static CollisionManagmentStorage sharedStorage()
	{
		return _sharedStorage;
	}


	void Awake()
	{	
		_sharedStorage = this;
	}

	void Start () {
	
	}

	public IPlayerCollision playerCollisionListener()
	{
		return playerCollider.gameObject.GetComponent<PlayerController>();
	}
}
