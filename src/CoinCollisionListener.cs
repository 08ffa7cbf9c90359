using UnityEngine;
using Runner.PersonController;
using Runner.Missions;
using Runner.Music;
using Runner.CollectedObjects;

/// <summary>
/// On a coin, beside its CoinObject and trigger collider. When one of the player's colliders
/// (CollectedObjectsManager.playerColliders: the rider and the magnet) reaches it, the coin flies to
/// the rider; CoinObject calls OnCollected when it arrives, and the coin is counted and hidden.
/// </summary>
public class CoinCollisionListener : MonoBehaviour
{
	public bool collectWithoutSound;

	private CoinObject coinObject;
	private bool isCollecting;

	void Awake()
	{
		coinObject = GetComponent<CoinObject>();
	}

	void OnTriggerEnter(Collider other)
	{
		if (isCollecting || System.Array.IndexOf(CollectedObjectsManager.sharedManager().playerColliders, other) < 0)
		{
			return;
		}
		isCollecting = true;
		// The coin's own collider is off during the flight, so it is picked up once.
		collider.enabled = false;
		coinObject.StartCollecting(PlayerController.sharedInstance.cachedTransform);
	}

	public void OnCollected()
	{
		DataManager.playerState.IncreaseCoinCount(coinObject.coinValue);
		MissionManager.CallEvent(MissionManager.EventCollectCoin);
		if (!collectWithoutSound)
		{
			SoundsManager.PlayCollectCoinSound();
		}
		gameObject.SetActive(false);
	}

	public void Reset()
	{
		isCollecting = false;
	}
}
