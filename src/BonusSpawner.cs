/*
 * Spawns one bonus rune at this spot on a platform. Activate takes the rune from one of three
 * sources: a daily-mission rune when isActiveRuneSet is set, a prize rune while prize coins are
 * due, or a roll against CollectedObjectsManager's occurrence percent. After a passing roll, the
 * daily-mission rules or a weighted draw over possibleRunes pick the rune. Spawners add themselves
 * to DailyMissionManager's dailySpawnerInSceneList, and IsAnyActiveRuneInScene walks that list to
 * drop runes the player has already passed. The obstacle-ray members track which moving obstacles
 * overlap this spot.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;
using Runner.GameWorld;
using Runner.PersonController;
using Runner.Missions;
using Runner.Missions.DailyMission;
using Runner.CollectedObjects;
using Runner.UI;
using static Stats;

public class BonusSpawner : CollectedPlatfromObject, IReciveRaycastFromMovingObstacle {

	public bool isActiveRuneSet = false;
    /// <summary>
    /// Set once this spawner is in DailyMissionManager's spawner list, so Activate re-runs Start
    /// only while it is still unregistered.
    /// </summary>
    private bool m_active = false;
    /// <summary>
    /// Local position captured in Start and used as the base for ResetPosition and
    /// MoveDownPosition.
    /// </summary>
    private Vector3 defPos;
	private Platform parentPlatform;

	/// <summary>
	/// Кол-во рейкастов из разныз объектов, пересекающих текущий объект-коллетер
	/// </summary>
	private int m_intersectRaysCount = 0;

	private bool m_isObjectDisabled = false;

	/// <summary>
	/// Ids of overlapping obstacles; the list is created on the first add.
	/// </summary>
	private List <int> intersectedObstaclesList = null;

	public override void Awake()
	{
		base.Awake ();
		parentPlatform = getParentPlatform();
	}

    public override void Start()
    {
        defPos = cachedTransform.localPosition;
        if (DailyMissionManager.sharedInstance.isDailyMissionManagerEnabled)
        {
            // Registration happens only while the daily mission manager is enabled; if it is
            // skipped here, Activate calls Start again later.
            DailyMissionManager.sharedInstance.dailySpawnerInSceneList.Add(this);
            m_active = true;
        }        
    }

    const int MAX_PERCENT = 100;

    public override void Activate()
    {
		RuneObject newObject = null;

		if (isActiveRuneSet) {
			newObject = GetCollectedDailyObject();
		} else if (PrizeCoins.IsCoinsPrizeNeedShowInSpawner) {
			newObject = ActivatePrizeRune();
		} else {
			// Random.Range with int bounds gives 0..99, and the spawn goes on only when the roll
			// is not above OccurancePersent. With a percent of 30, rolls 0 through 30 continue,
			// which is 31 in 100.
			if (UnityEngine.Random.Range (0, MAX_PERCENT) > CollectedObjectsManager.sharedManager ().OccurancePersent) {
				return;
			}

			if (DailyMissionManager.sharedInstance.isDailyMissionManagerEnabled) {
				// Registers now if the manager was disabled when Start ran, so that
				// IsAnyActiveRuneInScene sees this spawner.
				if (!m_active) {
					Start();
				}
				// Runs before the branches because it also deactivates registered spawners whose
				// rune the player has already passed.
				bool isAnyActiveRuneInScene = IsAnyActiveRuneInScene();
				// After the day's mission is done, ordinary runes appear only while BonusManager
				// allows them. Before that, a new daily rune appears only when no mission is
				// running and no daily rune is still ahead of the player.
				if (DailyMissionManager.sharedInstance.isDailyMissionCompleted) {
					if (BonusManager.shared.AllowForShow) {
						newObject = GetCollectedObject ();
					} else {
						return;
					}
				}
				else if (DailyMissionManager.sharedInstance.IsAnyDailyMissionInProgress () || isAnyActiveRuneInScene) {
					return;
				} else {
					newObject = GetCollectedDailyObject ();
				}
			} else {
				newObject = GetCollectedObject ();
			}
			// Only the roll-based path clears a previous rune at this point; the daily-set and
			// prize paths place the new rune without this step.
			if (activeRune) {
				Destroy (activeRune.gameObject);
				activeRune = null;
			}
		}

		// Nothing is placed when every rune is already on the road.
		if (newObject == null) {
			return;
		}
		// A copy of the chosen rune is instantiated, shown and parented at targetPosition; the
		// chosen object itself is not moved.
		activeRune = (RuneObject)Instantiate (newObject);
        activeRune.gameObject.SetActive(true);
        activeRune.cachedTransform.parent = cachedTransform;
        activeRune.cachedTransform.localPosition = targetPosition;
   }


    void FixedUpdate()
    {
        //активируем вращение
        if (activeRune != null)
        {
            // Rotation starts once the parent platform has activated its dependant objects; after
            // that, isRotating keeps this from repeating.
            if (!activeRune.isRotating)
            {
				if (parentPlatform.isDependantObjectsActivated) {
					activeRune.StartRotate ();
				}
            }
        }
    }

    public override void Deactivate()
    {
		base.Deactivate ();

        if (activeRune)
        {
            Destroy(activeRune.gameObject);
            activeRune = null;
        }
    }

    protected override RuneObject GetCollectedObject()
    {
        // Every ordinary draw starts BonusManager's cooldown, even when GetRandomItem returns null
        // because all runes are active.
        BonusManager.shared.StartCoolDown();
        return GetRandomItem(CollectedObjectsManager.sharedManager().possibleRunes);
    }

    public RuneObject[] ShuffleRunes(RuneObject[] arr)
    {
        // Pairs each rune with a random key and sorts by key to get a random order. The input
        // array is left unchanged, and the result has the same length.
        System.Random rand = new System.Random();
        List<KeyValuePair<int, RuneObject>> list = new List<KeyValuePair<int, RuneObject>>();
        foreach (RuneObject v in arr)
        {
            list.Add(new KeyValuePair<int, RuneObject>(rand.Next(), v));
        }
        var sortedList = list.OrderBy(item => item.Key);
        RuneObject[] newArray = new RuneObject[arr.Length];
        var i = 0;
        foreach (KeyValuePair<int, RuneObject> v in sortedList)
        {
            newArray[i] = v.Value;
            i += 1;
        }
        return newArray;
    }

    /// <summary>
    /// Roulette over occurrence percents: items whose percent is at least a point in 0..100
    /// qualify, and names already in ActiveRuneObjects are skipped. Returns null once every item is
    /// active; while none can reach the drawn point, it draws again.
    /// </summary>
    private RuneObject GetRandomItem(RuneObject[] probs)
    {
        var arrProbs = probs.Where(x => !BonusManager.shared.ActiveRuneObjects.Contains(x.name)).ToArray();
        RuneObject[] results = null;
        float randomPoint =0f;
        while (arrProbs.Length > 0)
        {
            randomPoint = UnityEngine.Random.value * MAX_PERCENT;
            // Example: with randomPoint 42, runes at 50 and 100 qualify and one at 30 does not.
            // The qualifying runes are shuffled, so each is equally likely to be taken first.
            results = arrProbs.Where(x => x.occurancePersent >= randomPoint).ToArray();
            results = ShuffleRunes(results);
            for (int i = 0, iLen = results.Length; i < iLen; ++i)
            {
                if (!BonusManager.shared.ActiveRuneObjects.Contains(results[i].name))
                {
                    // Marking the name as active keeps this rune from being drawn again until its
                    // name leaves ActiveRuneObjects.
                    BonusManager.shared.ActiveRuneObjects.Add(results[i].name);
                    if (results[i].name == "Box")
                    {
                        BonusManager.shared.TakeBox = true;
                    }
                    return results[i];
                }
                else
                {
                    randomPoint -= results[i].occurancePersent;
                }
            }
            // The list is rebuilt after each pass, so a draw in which no rune reached the point
            // tries again with a new point.
            arrProbs = probs.Where(x => !BonusManager.shared.ActiveRuneObjects.Contains(x.name)).ToArray();
        }
        return null;
    }

	protected virtual RuneObject GetCollectedDailyObject() {
		// Expects a non-empty array, because the random fallback below indexes into it.
		var possibleDailyMission = CollectedObjectsManager.sharedManager().possibleDailyMissionsRune;
		foreach (var mission in possibleDailyMission) {
			// The first rune whose listener type matches the player's current daily mission wins;
			// if none matches, one is picked at random.
			if (((DailyMissionCollisionListener)mission.collisionListener).RuneType == DataManager.playerState.CurrentDailyMissionType) {
				return mission;
			}
		}
		return possibleDailyMission[UnityEngine.Random.Range(0, possibleDailyMission.Length)];
 }

   public bool IsAnyActiveRuneInScene()
    {
        bool isAnyRuneActivated = false;
        foreach(var spawner in DailyMissionManager.sharedInstance.dailySpawnerInSceneList)
        {
            if(spawner.activeRune != null)
            {
                 
                float runeZcooordinate = spawner.cachedTransform.position.z;
                float playerZCoordinate = Runner.PersonController.PlayerController.sharedInstance.cachedTransform.position.z;
                 
                // If the spawner is behind the player along z, its rune is removed through
                // Deactivate. If it is at or ahead of the player, it counts as an active rune in
                // the scene.
                if (runeZcooordinate < playerZCoordinate)
                {
                    spawner.Deactivate();
                }
                else
                {
                    isAnyRuneActivated = true;
                }
            }
        }
        return isAnyRuneActivated;
    }

	public override void ResetPosition() {
		cachedTransform.localPosition = defPos;
	}

	public override void MoveDownPosition() {
		// Keeps x and z from the start position and puts the spawner at height 0.
		cachedTransform.localPosition = new Vector3 (defPos.x, 0f, defPos.z);
	}

	/// <summary>
	/// Устанавливает новое состояния для объекта-коллектера.
	/// </summary>
	/// <param name="isEnabled">If set to <c>true</c> is enabled.</param>
	public void SetObjectEnabledState(bool isEnabled) {
		// The disabled flag and the renderer state are set together so they stay in step.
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
		// Returns how many ids are still tracked after the removal. Returns 0 when the id was not
		// tracked or the list was never created.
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
