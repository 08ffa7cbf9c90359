// Stand-in for the Unity engine (GameObject): a named node holding a Transform and components, with
// tags, layers and the active state that drives the scripts' OnEnable/OnDisable.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Imitates a Unity game object: each one holds a Transform as its first component plus any
    /// added ones, and registers with Engine as a scene root unless it is built as an asset. It
    /// counts as active in the hierarchy only when it and every parent are active. Component
    /// lookups skip destroyed components, and SetActive calls Engine.ActiveChanged only when that
    /// hierarchy-wide state flips.
    /// </summary>
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfValue = true;
        internal bool isAsset;
        internal bool keepOnLoad;
        Transform transformValue;

        /// <summary>
        /// Any string is accepted here, unlike Unity, which throws when a tag that is not defined
        /// in the project is set.
        /// </summary>
        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            isAsset = Engine.BuildingAsset;
            transformValue = new Transform();
            transformValue.Attach(this);
            this.components.Add(transformValue);
            if (!isAsset)
            {
                Engine.AddRoot(this);
            }
            foreach (Type t in components)
            {
                AddComponent(t);
            }
        }

        public Transform transform
        {
            get { return transformValue; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf
        {
            get { return activeSelfValue; }
        }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = transformValue; t != null; t = t.parentTransform)
                {
                    if (!t.gameObject.activeSelfValue)
                    {
                        return false;
                    }
                }
                return !isAsset && !destroyed;
            }
        }

        /// <summary>The Unity 3 name of activeSelf; setting it sets the object active or not.</summary>
        public bool active
        {
            get { return activeSelfValue; }
            set { SetActive(value); }
        }

        public Collider collider
        {
            get { return GetComponent<Collider>(); }
        }

        public void SetActive(bool value)
        {
            if (activeSelfValue == value)
            {
                return;
            }
            bool wasActive = activeInHierarchy;
            activeSelfValue = value;
            bool isActive = activeInHierarchy;
            if (wasActive != isActive)
            {
                Engine.ActiveChanged(this, isActive);
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(req.m_Type0) == null)
                {
                    AddComponent(req.m_Type0);
                }
            }
            Component c = Engine.Create(type);
            Engine.FillSerializedFields(c);
            c.Attach(this);
            components.Add(c);
            Engine.ComponentAdded(c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T && !c.destroyed)
                {
                    return (T)(object)c;
                }
            }
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
            {
                if (type.IsInstanceOfType(c) && !c.destroyed)
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            return components.Where(c => c is T && !c.destroyed).Cast<T>().ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentsInChildren<T>(false).FirstOrDefault();
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> result = new List<T>();
            Collect(transformValue, includeInactive, result);
            return result.ToArray();
        }

        static void Collect<T>(Transform t, bool includeInactive, List<T> result)
        {
            GameObject go = t.gameObject;
            if (!includeInactive && !go.activeInHierarchy && !go.isAsset)
            {
                return;
            }
            if (!includeInactive && go.isAsset && !go.activeSelfValue)
            {
                return;
            }
            foreach (Component c in go.components)
            {
                if (c is T && !c.destroyed)
                {
                    result.Add((T)(object)c);
                }
            }
            foreach (Transform child in t.children.ToArray())
            {
                Collect(child, includeInactive, result);
            }
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transformValue; t != null; t = t.parentTransform)
            {
                if (!t.gameObject.activeInHierarchy && !t.gameObject.isAsset)
                {
                    continue;
                }
                T found = t.gameObject.GetComponent<T>();
                if (found != null)
                {
                    return found;
                }
            }
            return default(T);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (Component c in components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && !mb.destroyed)
                {
                    received |= Engine.Call(mb, methodName, value);
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver on " + name);
            }
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            // A tag that is not defined gives null in this stub, unlike Unity, which throws.
            return Engine.AllSceneObjects(false).FirstOrDefault(g => g.tag == tag);
        }
    }

    public enum SendMessageOptions
    {
        RequireReceiver,
        DontRequireReceiver
    }
}
