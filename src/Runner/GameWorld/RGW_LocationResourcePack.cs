/*
 * Holds one location's platform containers, pooled road segment patterns and obstacle prototypes
 * grouped by configuration key. Each instance adds itself to the static packList in Awake, so
 * ResetPacks can reset all packs at once. getRandomRoadPlatform first hands out the start
 * platform, once per reset and shared by all packs. After that it returns road platforms, with an
 * occasional intersection once enough road platforms have gone by. Going inactive returns side and
 * intersection platforms but leaves road platforms as they are.
 */
using UnityEngine;
using System.Collections.Generic;
using Runner.PersonController;
using Runner.GameWorld.ObjectPool;

namespace Runner.GameWorld
{
    [System.Serializable]
public class RGW_LocationResourcePack : RGW_MonoBehaviour
{
	/// <summary>
	/// Created lazily by AddPack, so ResetPacks needs at least one pack to have run Awake first.
	/// </summary>
	public static List<RGW_LocationResourcePack> packList;
    public Platform startGamePlatform;

    public RGW_PlatformContainer roadPlatforms;
    public RGW_PlatformContainer leftSidePlatfroms;
    public RGW_PlatformContainer rightSidePlatfroms;
    public RGW_PlatformContainer intersectionPlatforms;

    public List<Transform> platformSegmentPatterns;

    /// <summary>
    /// Number of road platforms in a row that must be returned before an intersection may be
    /// picked.
    /// </summary>
    public int minGenetratedPlatforms = 3;
    /// <summary>
    /// Chance from 0 to 1 that an eligible pick becomes an intersection; 0.5 means half of the
    /// picks.
    /// </summary>
    public float intersectionAppereance = 0.5f;

    /// <summary>
    /// Keyed by RGW_Obstacle.hashString, the same key that spawners pass to
    /// getRandomObstacleForKey.
    /// </summary>
    protected Dictionary<string, List<RGW_Obstacle>> m_obstacleDictionary;

    /// <summary>
    /// Road platforms returned since the last intersection or reset; compared against
    /// minGenetratedPlatforms.
    /// </summary>
    protected int returnedPlatforms;

    public bool isEnabledOnStart = false;
    /// <summary>
    /// Static, so a single start platform is shown across all packs until some pack's reset clears
    /// the flag.
    /// </summary>
    private static bool startPlatformShown = false;



    public RGW_LocationResourcePack()
    {
        m_obstacleDictionary = new Dictionary<string, List<RGW_Obstacle>>();

        roadPlatforms = new RGW_PlatformContainer();
        leftSidePlatfroms = new RGW_PlatformContainer();
        rightSidePlatfroms = new RGW_PlatformContainer();
        intersectionPlatforms = new RGW_PlatformContainer();
    }

    public static void ResetPacks()
    {
        foreach (RGW_LocationResourcePack pack in packList)
        {
            pack.reset();
        }
    }

	private static void AddPack(RGW_LocationResourcePack pack)
	{
		if (packList == null) packList = new List<RGW_LocationResourcePack>();
		packList.Add(pack);
	}

	/// <summary>
	/// Registers the pack and names each container, which also adds the container to the shared
	/// container list. It then pools and hides the segment templates and disables the object unless
	/// isEnabledOnStart is set.
	/// </summary>
	public override void Awake()
	{
		AddPack (this);
        roadPlatforms.InitContainer("Road platform container " + gameObject.name);
        leftSidePlatfroms.InitContainer("Left side platform container " + gameObject.name);
        rightSidePlatfroms.InitContainer("Right side platform container " + gameObject.name);
        intersectionPlatforms.InitContainer("Intersection platform container " + gameObject.name);

        foreach (Transform segment in platformSegmentPatterns)
        {
            // Prewarms a pool of 50 copies per pattern so that getPlatformSegment can Spawn copies
            // instead of the template itself.
            segment.gameObject.CreatePool (50);
            segment.gameObject.SetActive(false);
        }

        if (!isEnabledOnStart)
        {
            gameObject.SetActive(false);
        }
	}

    public Transform getPlatformSegment()
    {
        // The upper bound is exclusive, so the index runs from 0 to Count-1; at least one pattern
        // is required.
        int index = UnityEngine.Random.Range(0, platformSegmentPatterns.Count);
        return platformSegmentPatterns[index].gameObject.Spawn().transform;
    }

    public override string ToString()
    {
        return "RGW_LocationResourcePack::" + gameObject.name + "; Road=" + roadPlatforms + "; Left=" + leftSidePlatfroms + "; Right=" + rightSidePlatfroms;
    }
    #region IRGW_Object implementation
    public virtual void OnActive()
    {
        gameObject.SetActive(true);
    }
    /// <summary>
    /// Road platforms are kept; only side and intersection platforms go back to their containers
    /// before the object is hidden.
    /// </summary>
    public virtual void OnInactive()
    {
        ReleaseResourcePackPlatforms();
        gameObject.SetActive(false);
    }
    #endregion
    #region Container of obstacles for particular platform type
    /// <summary>
    /// Creates the list for a new key on first use, so addObstacle never has to check whether the
    /// key exists.
    /// </summary>
    protected List<RGW_Obstacle> getObstacleListForKey(string key)
    {
        List<RGW_Obstacle> pList = null;
        if (m_obstacleDictionary.TryGetValue(key, out pList))
        {
            return pList;
        }
        else
        {
            pList = new List<RGW_Obstacle>();
            m_obstacleDictionary.Add(key, pList);
            return pList;
        }
    }

    public void addObstacle(RGW_Obstacle obstacle)
    {
		// Removes the RGW_LRP_ObstacleItem component before the obstacle is stored as a prototype;
		// Destroy takes effect at the end of the frame.
		Destroy (obstacle.GetComponent<RGW_LRP_ObstacleItem> ());
        getObstacleListForKey(obstacle.hashString()).Add(obstacle);
    }

    public RGW_Obstacle getRandomObstacleForKey(string key)
    {
        List<RGW_Obstacle> pList = null;
        if (m_obstacleDictionary.TryGetValue(key, out pList))
        {
            // With Count 3 the range is 0..28, and dividing by 10 gives index 0, 1 or 2; the last
            // index gets 9 of the 29 values. A key with no list returns null.
            int randomIndex = UnityEngine.Random.Range(0, pList.Count * 10 - 1) /10;
            return pList[randomIndex];
        }
        return null;
    }

    #endregion

    /// <summary>
    /// Clears the static start flag for every pack, hides the start platform, returns all used road
    /// platforms and releases the side and intersection containers.
    /// </summary>
    public void reset()
    {
        returnedPlatforms = 0;
        startPlatformShown = false;
        startGamePlatform.release();
        roadPlatforms.reset();
        ReleaseResourcePackPlatforms();
    }

    private void ReleaseResourcePackPlatforms()
    {
        leftSidePlatfroms.reset();
        rightSidePlatfroms.reset();
        intersectionPlatforms.reset();
    }

    /// <summary>
    /// Copies the used or available state of road platforms that both packs' road containers hold;
    /// a null pack does nothing.
    /// </summary>
    public void synchronizeWithPack(RGW_LocationResourcePack pack)
    {
        if (pack == null)
            return;
        roadPlatforms.synchronizeWithContainer(pack.roadPlatforms);
    }

    public Platform getRandomRoadPlatform()
    {
        Platform platform = null;
        // The first call after a reset returns startGamePlatform and points its resourcePack at
        // this pack.
        if (startPlatformShown == false)
        {
            startPlatformShown = true;
            startGamePlatform.resourcePack = this;
            startGamePlatform.gameObject.SetActive(true);
            platform = startGamePlatform;
        }
        else
        {
            // With the minimum at 3 and appearance at 0.5, picks 1 to 3 are road and each later
            // pick has a 50% chance of being an intersection. An intersection also needs a free
            // one in its container, and choosing it sets the counter back to 0.
            if (returnedPlatforms >= minGenetratedPlatforms && intersectionPlatforms.m_availablePlatforms.Count > 0 && UnityEngine.Random.Range(0.0f, 1.0f) < intersectionAppereance)
            {
                platform = intersectionPlatforms.getRandomPlatform();
                returnedPlatforms = 0;
            }
            else
            {
                // This can be null when no road platform is free; the counter still goes up.
                platform = roadPlatforms.getRandomPlatform();
                returnedPlatforms++;
            }
        }

        return platform;
    }

    /// <summary>
    /// Returns the platform to whichever container knows it; a platform that neither container
    /// holds is ignored.
    /// </summary>
    public void releaseRoadPlatform(Platform platform)
    {
        if (roadPlatforms.Contains(platform))
        {
            roadPlatforms.releasePlatform(platform);
        }
        else if (intersectionPlatforms.Contains(platform))
        {
            intersectionPlatforms.releasePlatform(platform);
        }
    }
}
}
