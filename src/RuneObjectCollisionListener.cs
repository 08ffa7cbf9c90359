using UnityEngine;
using Runner.Music;

/// <summary>
/// On a typed rune, beside its trigger collider (a child of the rune): RuneType names the kind of
/// rune. When the player's collider enters, the rune is taken and hidden.
/// </summary>
public class RuneObjectCollisionListener : MonoBehaviour
{
	public string RuneType;

	void OnTriggerEnter(Collider other)
	{
		if (other != CollisionManagmentStorage.sharedStorage().playerCollider)
		{
			return;
		}
		SoundsManager.PlaySoundGetBonus();
		GetComponentInParent<RuneObject>().gameObject.SetActive(false);
		OnCollected();
	}

	protected virtual void OnCollected()
	{
	}
}
