/*
 * Keeps a fixed set of Platform objects split into disjoint available and used lists.
 * getRandomPlatform moves one to used and activates it. releasePlatform moves it back and then
 * makes every registered container retry its waiting anchors. Anchors queue for a platform and are
 * served only when they are within render distance of the player. Containers join the static
 * shared list through InitContainer.
 */
using UnityEngine;
using System.Collections.Generic;
using Runner.PersonController;

namespace Runner.GameWorld
{
    [System.Serializable]
    //--------------------------------------------
    // RGW_PlatformContainer
    //--------------------------------------------
    public class RGW_PlatformContainer
    {
        /// <summary>
        /// Filled by InitContainer; each call adds the container again, even when it is already in
        /// the list.
        /// </summary>
        private static List<RGW_PlatformContainer> sharedContrainers;

        //-------------------------------------
        private string containerName = string.Empty;
        /// <summary>
        /// Initializes the container and adds it to the shared container list.
        /// </summary>
        /// <param name="name">Name of the container.</param>
        public void InitContainer(string name)
        {
            containerName = name;
            addSharedContainer(this);
        }
        //-------------------------------------
        public RGW_PlatformContainer()
        {
            m_availablePlatforms = new List<Platform>();
            m_usedPlatforms = new List<Platform>();
            m_awaitingAnchors = new List<EnvPlatformAnchor>();
        }
        //-------------------------------------

        private static void OnPlatformAvailableForAll()
        {
            // A release in any container gives every registered container a chance to serve its
            // waiting anchors.
            foreach (RGW_PlatformContainer container in sharedContrainers)
            {
                container.OnPlatformAvailable();
            }
        }
        //-------------------------------------
        private static void addSharedContainer(RGW_PlatformContainer container)
        {
            if (sharedContrainers == null)
            {
                sharedContrainers = new List<RGW_PlatformContainer>();
            }
            sharedContrainers.Add(container);
        }
        //-------------------------------------
        private static void removeSharedContainer(RGW_PlatformContainer container)
        {
            if (sharedContrainers != null && sharedContrainers.Contains(container))
            {
                sharedContrainers.Remove(container);
            }
        }
        //-------------------------------------
        public void reset()
        {
            // Each pass takes index 0 because setActiveState removes that platform from the used
            // list. Waiting anchors are dropped without being served.
            while (m_usedPlatforms.Count > 0)
            {
                Platform platform = m_usedPlatforms[0];
                platform.reset();
                setActiveState(platform, false);
            }
            m_awaitingAnchors.Clear();
        }

        /// <summary>
        /// Public so the resource pack can check the intersection count before picking one.
        /// </summary>
        public List<Platform> m_availablePlatforms;
        protected List<Platform> m_usedPlatforms;

        protected List<EnvPlatformAnchor> m_awaitingAnchors;

        //-------------------------------------
        public Platform getRandomPlatform()
        {
            if (m_availablePlatforms.Count == 0)
            {
                return null;
            }
            // With Count 3 the value runs 0..29, and dividing by 10 gives 0, 1 or 2, each from 10
            // values.
            int rIndex = UnityEngine.Random.Range(0, m_availablePlatforms.Count * 10);
            Platform availablePlatform = m_availablePlatforms[rIndex/10];
            setActiveState(availablePlatform, true);
            return availablePlatform;
        }
        //-------------------------------------
        protected void setActiveState(Platform platform, bool isActive)
        {
            // Moves the platform between the two lists, so no platform is ever in both. Activating
            // sets its owner to this container and releasing clears the owner; the game object's
            // active state follows.
            if (isActive)
            {
                if (m_availablePlatforms.Contains(platform))
                {
                    m_availablePlatforms.Remove(platform);
                }

                if (!m_usedPlatforms.Contains(platform))
                {
                    m_usedPlatforms.Add(platform);
                }

                platform.owner = this;
            }
            else
            {
                if (m_usedPlatforms.Contains(platform))
                {
                    m_usedPlatforms.Remove(platform);
                }

                if (!m_availablePlatforms.Contains(platform))
                {
                    m_availablePlatforms.Add(platform);
                }

                platform.owner = null;
            }
            platform.gameObject.SetActive(isActive);
        }
        //-------------------------------------
        public void releasePlatform(Platform platform)
        {
            // Dependant objects are turned off before the platform returns to the available list
            // and the broadcast runs.
            platform.DeactivateDependantObjects();
            setActiveState(platform, false);
            OnPlatformAvailableForAll();
        }
        //-------------------------------------
        public bool Contains(Platform platform)
        {
            return m_availablePlatforms.Contains(platform) || m_usedPlatforms.Contains(platform);
        }
        //-------------------------------------
        public void synchronizeWithContainer(RGW_PlatformContainer container)
        {
            foreach (Platform platform in container.m_usedPlatforms)
            {
                if (Contains(platform))
                {
                    setActiveState(platform, true);
                }
            }

            foreach (Platform platform in container.m_availablePlatforms)
            {
                if (Contains(platform))
                {
                    setActiveState(platform, false);
                }
            }
        }
        //-------------------------------------
        public void registerPlatformAnchor(EnvPlatformAnchor platformAnchor)
        {
            if (platformAnchor.OwnerContainer != null)
            {
                platformAnchor.OwnerContainer.unregisterPlatformAnchor(platformAnchor);
            }
            platformAnchor.OwnerContainer = this;
            m_awaitingAnchors.Add(platformAnchor);
            OnPlatformAvailable();
        }
        //-------------------------------------
        public void unregisterPlatformAnchor(EnvPlatformAnchor platformAnchor)
        {
            // Owner is cleared only when the anchor was waiting in this container.
            if (m_awaitingAnchors.Contains(platformAnchor))
            {
                platformAnchor.OwnerContainer = null;
                m_awaitingAnchors.Remove(platformAnchor);
            }
        }
        //-------------------------------------
        public int GetUsedPlatrofmCount()
        {
            return m_usedPlatforms.Count;
        }

        //-------------------------------------
        protected void OnPlatformAvailable()
        {
            // i moves on only past anchors that are out of range, because a served anchor is
            // removed and the next one slides into index i. With three anchors, the first out of
            // range, and one free platform, the second anchor is served and the loop ends.
            for (int i = 0; i < m_awaitingAnchors.Count && m_availablePlatforms.Count > 0;)
            {
                float distanceToPlayer = PlayerController.distanceToPlayer(m_awaitingAnchors[i].cachedTransform.position);

                if (distanceToPlayer > PlatformManager.sharedInstance.renderDistance)
                {
                    i++;
                    continue;
                }

                Platform platform = getRandomPlatform();

                m_awaitingAnchors[i].envPlatformFound(platform);
                m_awaitingAnchors.RemoveAt(i);
            }
        }
        //-------------------------------------
        public override string ToString()
        {
            return containerName + " Available(" + m_availablePlatforms.Count + "); Used(" + m_usedPlatforms.Count + ")";
        }
    }
}
