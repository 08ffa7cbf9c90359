using System.Collections.Generic;
using UnityEngine;

namespace Runner.GameWorld.ObjectPool
{
    /// <summary>
    /// Pools of reusable copies of a prefab. CreatePool makes the copies up front, inactive.
    /// Spawn hands out a copy from the prefab's pool (a new one when the pool is empty) and
    /// activates it; Recycle deactivates a spawned copy and puts it back in the pool instead of
    /// destroying it, so the next Spawn gives it out again. A prefab without a pool is simply
    /// instantiated, and Recycle destroys an object that did not come from a pool.
    /// </summary>
    public static class ObjectPool
    {
        private static readonly Dictionary<GameObject, List<GameObject>> pooledObjects = new Dictionary<GameObject, List<GameObject>>();
        private static readonly Dictionary<GameObject, GameObject> spawnedObjects = new Dictionary<GameObject, GameObject>();

        public static void CreatePool(this GameObject prefab, int initialPoolSize)
        {
            if (pooledObjects.ContainsKey(prefab))
            {
                return;
            }

            List<GameObject> pool = new List<GameObject>(initialPoolSize);
            pooledObjects.Add(prefab, pool);
            for (int i = 0; i < initialPoolSize; i++)
            {
                GameObject obj = (GameObject)Object.Instantiate(prefab);
                obj.SetActive(false);
                pool.Add(obj);
            }
        }

        public static GameObject Spawn(this GameObject prefab)
        {
            List<GameObject> pool;
            if (!pooledObjects.TryGetValue(prefab, out pool))
            {
                return (GameObject)Object.Instantiate(prefab);
            }

            GameObject obj;
            if (pool.Count > 0)
            {
                // The most recently recycled copy goes out first.
                obj = pool[pool.Count - 1];
                pool.RemoveAt(pool.Count - 1);
            }
            else
            {
                obj = (GameObject)Object.Instantiate(prefab);
            }

            spawnedObjects.Add(obj, prefab);
            obj.SetActive(true);
            return obj;
        }

        public static void Recycle(this GameObject obj)
        {
            GameObject prefab;
            if (!spawnedObjects.TryGetValue(obj, out prefab))
            {
                Object.Destroy(obj);
                return;
            }

            spawnedObjects.Remove(obj);
            obj.SetActive(false);
            obj.transform.parent = null;
            pooledObjects[prefab].Add(obj);
        }
    }
}
