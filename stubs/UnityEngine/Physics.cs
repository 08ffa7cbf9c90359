// Stand-in for the Unity engine's physics (colliders, rigidbodies, trigger messages, ray casts): only what
// the game's scripts rely on: OnTriggerEnter when a collider on a rigidbody comes to overlap another
// collider (one of them a trigger), and Physics.RaycastAll against collider bounds.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        /// <summary>The world-space box this collider covers.</summary>
        public virtual Bounds bounds
        {
            get { return new Bounds(transform.position, Vector3.Scale(Vector3.one, Abs(transform.lossyScale))); }
        }

        internal static Vector3 Abs(Vector3 v)
        {
            return new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z));
        }

        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody body = t.gameObject.GetComponent<Rigidbody>();
                    if (body != null)
                    {
                        return body;
                    }
                }
                return null;
            }
        }

        internal bool IsLive
        {
            get { return enabled && !destroyed && gameObject.activeInHierarchy; }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        public override Bounds bounds
        {
            // Rotation is ignored: the box is centred on the transformed center and sized by size
            // times the scale along the world axes, while Unity's bounds is the world-aligned box
            // that encloses the rotated collider. For example, a 1x1x1 box turned 45° about y
            // stays 1 wide here but is about 1.41 wide in Unity.
            get { return new Bounds(transform.TransformPoint(center), Vector3.Scale(size, Abs(transform.lossyScale))); }
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;

        public override Bounds bounds
        {
            get
            {
                Vector3 s = Abs(transform.lossyScale);
                float d = 2 * radius * Math.Max(s.x, Math.Max(s.y, s.z));
                return new Bounds(transform.TransformPoint(center), new Vector3(d, d, d));
            }
        }
    }

    public enum CollisionDetectionMode
    {
        Discrete
    }

    public class Rigidbody : Component
    {
        public float mass = 1;
        public bool isKinematic;
        public bool useGravity = true;
        public CollisionDetectionMode collisionDetectionMode;
    }

    public class Joint : Component
    {
        public bool enableCollision;
    }

    public struct RaycastHit
    {
        public Collider collider;

        public Transform transform
        {
            get { return collider == null ? null : collider.transform; }
        }
    }

    public struct LayerMask
    {
        static readonly List<string> names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "" };

        public int value;

        public static implicit operator int(LayerMask mask)
        {
            return mask.value;
        }

        public static implicit operator LayerMask(int value)
        {
            return new LayerMask { value = value };
        }

        /// <summary>The project's layers: the built-in ones, then each further name gets the next free index.</summary>
        public static int NameToLayer(string layerName)
        {
            // An unknown name gets the next free index in this stub, up to 32 layers, while Unity
            // returns -1 for a layer name that the project does not define.
            int index = names.IndexOf(layerName);
            if (index < 0 && names.Count < 32)
            {
                names.Add(layerName);
                index = names.Count - 1;
            }
            return index;
        }
    }

    public static class Physics
    {
        static HashSet<long> overlapping = new HashSet<long>();

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
        {
            Ray ray = new Ray(origin, direction);
            List<RaycastHit> hits = new List<RaycastHit>();
            foreach (Collider c in AllColliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0)
                {
                    continue;
                }
                float distance;
                // Each collider is tested by its world box rather than its shape, so a ray that
                // passes a sphere's rim but crosses its box counts as a hit here, unlike in Unity.
                if (c.bounds.IntersectRay(ray, out distance) && distance <= maxDistance)
                {
                    hits.Add(new RaycastHit { collider = c });
                }
            }
            return hits.ToArray();
        }

        static List<Collider> AllColliders()
        {
            List<Collider> result = new List<Collider>();
            foreach (GameObject go in Engine.AllSceneObjects(false))
            {
                foreach (Component c in go.components)
                {
                    Collider collider = c as Collider;
                    if (collider != null && collider.IsLive)
                    {
                        result.Add(collider);
                    }
                }
            }
            return result;
        }

        /// <summary>One physics step: OnTriggerEnter for each pair that has come to overlap since the last
        /// step, to the scripts of both objects, as Unity does. A pair needs a rigidbody on one side and a
        /// trigger on one side.</summary>
        internal static void Step()
        {
            List<Collider> all = AllColliders();
            List<Collider> moving = all.Where(c => c.attachedRigidbody != null).ToList();
            HashSet<long> now = new HashSet<long>();
            List<KeyValuePair<Collider, Collider>> entered = new List<KeyValuePair<Collider, Collider>>();
            foreach (Collider a in moving)
            {
                Bounds boundsA = a.bounds;
                foreach (Collider b in all)
                {
                    if (a == (object)b || (!a.isTrigger && !b.isTrigger) || (b.attachedRigidbody == a.attachedRigidbody))
                    {
                        continue;
                    }
                    if (!boundsA.Intersects(b.bounds))
                    {
                        continue;
                    }
                    int idA = a.GetInstanceID(), idB = b.GetInstanceID();
                    long key = idA < idB ? ((long)idA << 32) | (uint)idB : ((long)idB << 32) | (uint)idA;
                    if (now.Add(key) && !overlapping.Contains(key))
                    {
                        entered.Add(new KeyValuePair<Collider, Collider>(a, b));
                    }
                }
            }
            overlapping = now;
            foreach (KeyValuePair<Collider, Collider> pair in entered)
            {
                Notify(pair.Key, pair.Value);
                Notify(pair.Value, pair.Key);
            }
        }

        static void Notify(Collider self, Collider other)
        {
            if (!self.IsLive || !other.IsLive)
            {
                return;
            }
            foreach (Component c in self.gameObject.components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && mb.awoken && !mb.destroyed)
                {
                    Engine.Call(mb, "OnTriggerEnter", other);
                }
            }
        }
    }
}
