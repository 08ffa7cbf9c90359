/*
 * Places one coin at this spot on a platform, or a prize rune instead while prize coins are due.
 * Ordinary coins come from the object pool through Spawn and go back with Recycle, while prize
 * runes are instantiated and destroyed. isCoinPrizeReplaceCoin records which path Activate took so
 * that Deactivate undoes it the same way. Coins start spinning once the parent platform has
 * activated its dependant objects, and the obstacle-ray members track overlapping moving
 * obstacles.
 */
using UnityEngine;
using Runner.GameWorld;
using Runner.PersonController;
using Runner.CollectedObjects;
using Runner.GameWorld.ObjectPool;
using System.Collections.Generic;

public class CoinSpawner : CollectedPlatfromObject, IReciveRaycastFromMovingObstacle
{
    private Vector3 defPos;
	/// <summary>
	/// Set on each Activate; FixedUpdate and Deactivate read it to tell a prize rune from a pooled
	/// coin.
	/// </summary>
	private bool isCoinPrizeReplaceCoin = false;
	private Platform parentPlatform;

	/// <summary>
	/// Кол-во рейкастов из разныз объектов, пересекающих текущий объект-коллетер
	/// </summary>
	private int m_intersectRaysCount = 0;

	private bool m_isObjectDisabled = false;

	private List <int> intersectedObstaclesList = null;

	public override void Awake()
	{
		base.Awake ();

		// Captured in Awake, before anything moves the spawner, as the base for ResetPosition and
		// MoveDownPosition.
		defPos = cachedTransform.localPosition;
		parentPlatform = getParentPlatform();
	}

    public override void Activate()
    {
        // One rune per spawner: a second Activate keeps the current one.
        if (activeRune != null)
            return;
		isCoinPrizeReplaceCoin = PrizeCoins.IsCoinsPrizeNeedShowInSpawner;
		if (isCoinPrizeReplaceCoin) {
			activeRune = ((GameObject)Instantiate (ActivatePrizeRune ().gameObject)).GetComponent<RuneObject>();
			activeRune.cachedTransform.parent = cachedTransform;	
			activeRune.cachedTransform.localPosition = Vector3.zero;
			activeRune.cachedTransform.localPosition = targetPosition;
			activeRune.gameObject.SetActive (true);
		} else {
			activeRune = GetCollectedObject().gameObject.Spawn().GetComponent<RuneObject>();
			activeRune.cachedTransform.parent = cachedTransform;
			activeRune.cachedTransform.localPosition = targetPosition;
			activeRune.gameObject.SetActive(true);
			(activeRune as CoinObject).UpdateRotation (cachedTransform.localPosition.z);
			SetObjectRenderEnabled (true);
		}
    }


    void FixedUpdate()
    {
        // Prize runes are not started spinning here.
        if (activeRune != null && !activeRune.isRotating && !isCoinPrizeReplaceCoin)
        {
			if (parentPlatform.isDependantObjectsActivated) {
				activeRune.StartRotate ();
			}
        }
    }

    public override void Deactivate()
    {
        if (activeRune != null)
        {
            // Reset runs before the object is pooled or destroyed, so a coin in mid-flight stops
            // and leaves the player-death event.
            activeRune.Reset();
			if(isCoinPrizeReplaceCoin) {
				Destroy(activeRune.gameObject);
			} else {
                activeRune.gameObject.Recycle();
            }
            activeRune = null;
        }
    }

    public virtual void Reset()
    {
        Deactivate();
    }

    protected override RuneObject GetCollectedObject()
    {
        // Always returns the first entry of possibleCoins.
        return CollectedObjectsManager.sharedManager().possibleCoins[0];
    }

	public override void ResetPosition() {
		cachedTransform.localPosition = defPos;
	}

	public override void MoveDownPosition() {
		cachedTransform.localPosition = new Vector3 (defPos.x, 0f, defPos.z);
	}

	/// <summary>
	/// Устанавливает новое состояния для объекта-коллектера.
	/// </summary>
	/// <param name="isEnabled">If set to <c>true</c> is enabled.</param>
	public void SetObjectEnabledState(bool isEnabled) {
		IsObjectDisabled = !isEnabled;

		SetObjectRenderEnabled (isEnabled);
	} 

	#region interface

	public int IntersectRaysCount {
		get {
			return m_intersectRaysCount;
		}

		set {
			m_intersectRaysCount = value;
		}
	}

	public bool IsObjectDisabled {
		get {
			return m_isObjectDisabled;
		}

		set {
			m_isObjectDisabled = value;
		}
	}

	public void AddIntersectedObstacleID (int id) {
		if (intersectedObstaclesList == null) {
			intersectedObstaclesList = new List<int> ();
		}

		// Duplicate ids are ignored, so each obstacle is counted once.
		if (!intersectedObstaclesList.Contains (id)) {
			intersectedObstaclesList.Add (id);
		}
	}

	public int RemoveIntersectedObstacleID(int id) {
		// Returns how many ids are still tracked after the removal, or 0 if the id was not
		// tracked.
		if (intersectedObstaclesList != null && intersectedObstaclesList.Contains (id)) {
			intersectedObstaclesList.Remove (id);

			return intersectedObstaclesList.Count;
		}

		return 0;
	} 

	public void ClearIntersectedObstacles() {
		if (intersectedObstaclesList != null) {
			intersectedObstaclesList.Clear ();
		}
	}

	#endregion
}
