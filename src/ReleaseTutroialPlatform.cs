/*
 * Hides the assigned TPlatform object when a collider whose name is exactly "Player" enters this
 * trigger; other colliders are ignored.
 */
using UnityEngine;

//--------------------------------------------
// ReleaseTutroialPlatform
//--------------------------------------------
public class ReleaseTutroialPlatform : MonoBehaviour 
{
	public GameObject TPlatform;	
//-------------------------------------


//-------------------------------------
	void OnTriggerEnter (Collider other) 
	{
		if (other.name == "Player")
		{
			TPlatform.SetActive(false);
		}
	}
}
