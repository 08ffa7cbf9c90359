/*
 * A pooled coin that spins in place until StartCollecting hands it the player's transform.
 * LateUpdate then pulls it toward a point just ahead of the player each frame. When it arrives or
 * has drifted too far, it reports the pickup through its CoinCollisionListener. Reset, which is
 * also hooked to player death, cancels the flight.
 */
using UnityEngine;
using Runner.PersonController;

public class CoinObject : RuneObject
{
    private Transform player;
    protected float prevTimeStamp;
	private Transform coinGameObject;
	private Collider collider;

    public int coinValue = 1;
    private float speedFactor = 1;
    public float endCollectingAnimationDistance = 0.75f;

    public override void Awake()
    {
		// base.Awake is not called; this coin spins its own first child in its FixedUpdate
		// instead.
		coinCollisionListener = gameObject.GetComponent<CoinCollisionListener>();
		coinGameObject = cachedTransform.GetChild(0);
		collider = gameObject.collider;
    }

    public override void Start()
    {
        
    }

	public void UpdateRotation(float spawnerPos) {
		coinGameObject.rotation = Quaternion.identity;
		// Turns the coin about y by -12.5 degrees per unit of the spawner's local z, so a spawner
		// at z 2 shows a coin turned -25 degrees.
		vectorRotation.y = -spawnerPos * 12.5f;
		coinGameObject.Rotate (vectorRotation);
	}

    private CoinCollisionListener coinCollisionListener;
    public bool isDelayed = false;

	public void SetCoinMuteSound() {
		coinCollisionListener.collectWithoutSound = true;
	}

	Vector3 target;
	Vector3 direction;

    public void StartCollecting(Transform playerTransform, bool needEnableCollider = false)
    {
        //set player transform
        player = playerTransform;
        // Example: at a run speed of 20 the factor is 3.
        speedFactor = PlayerController.sharedInstance.RunSpeed * 0.15f;
        //set up time stamp
        prevTimeStamp = Time.time;
        GameManager.OnPlayerDead += Reset;
		isRotating = false;
		if (needEnableCollider) {
			collider.enabled = true;
		}
    }

	protected override void FixedUpdate()
    {
		if (GameManager.isGamePlaying () && isRotating) {
			vectorRotation.y = rotationSpeed * Time.deltaTime;
			coinGameObject.Rotate (vectorRotation);
		}
    }

	void LateUpdate() {
		if (!GameManager.isGamePlaying () || !player || isDelayed) {
			return;
		}

		//сдвигаем в направлении к игроку
		target = player.position;
		target.z += endCollectingAnimationDistance;
		direction = target - cachedTransform.position;
		// Each step covers a fraction of the remaining gap, and that fraction grows with the time
		// since StartCollecting, so the coin speeds up. With a factor of 3, after 0.2 s each frame
		// covers 60 percent of the gap.
		cachedTransform.position += direction * (Time.time - prevTimeStamp) * speedFactor;

		// This compares squared distance, so 0.75 here means about 0.87 units. The 200 bound ends
		// any flight whose squared gap passes 200.
		if ((cachedTransform.position - player.position).sqrMagnitude < endCollectingAnimationDistance || Mathf.Abs((cachedTransform.position - player.position).sqrMagnitude) > 200f) {
			GameManager.OnPlayerDead -= Reset;
			//reset player transform
			player = null;
			//mark coin as collected
			coinCollisionListener.OnCollected();
		}
	}

    public override void Reset() {
		GameManager.OnPlayerDead -= Reset;
		player = null;
		collider.enabled = true;
		isDelayed = false;
		isRotating = false;
		coinCollisionListener.Reset ();
    }
}
