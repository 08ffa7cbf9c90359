/*
 * When the player enters this trigger, the second tutorial bonus is hidden and the collider of
 * each listed wall is turned on.
 */
using UnityEngine;

public class MoonWall : MonoBehaviour {

    public GameObject[] Walls;
    void OnTriggerEnter(Collider other)
    {
        if (other == CollisionManagmentStorage.sharedStorage().playerCollider)
        {
            foreach (GameObject Wall in Walls)
            {
                TutorialManager._CollectTutorialBonuses[1].gameObject.SetActive(false);
                Wall.collider.enabled = true;
            }
        }
    }
}
