// Stand-in for the Unity engine (UnityEngine.Object): the base of everything the engine owns. Unity is
// the host program and is not rebuilt; this is a plain stand-in that lets the game's scripts run.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        readonly int instanceId = ++nextId;
        string objectName;
        internal bool destroyed;

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        public int GetInstanceID()
        {
            return instanceId;
        }

        public override string ToString()
        {
            return name + " (" + GetType().Name + ")";
        }

        public override int GetHashCode()
        {
            return instanceId;
        }

        public override bool Equals(object other)
        {
            Object o = other as Object;
            if (o == null && other != null)
            {
                return false;
            }
            return this == o;
        }

        // As in Unity, a destroyed object compares equal to null.
        static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a), bNull = IsNull(b);
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return !IsNull(o);
        }

        public static Object Instantiate(Object original)
        {
            return Engine.Clone(original, null);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Engine.Clone(original, null);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Engine.Clone(original, parent);
        }

        public static void Destroy(Object obj)
        {
            Engine.Destroy(obj, false);
        }

        public static void DestroyImmediate(Object obj)
        {
            Engine.Destroy(obj, true);
        }

        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            // allowDestroyingAssets is ignored and the object is destroyed either way, while Unity
            // refuses to destroy an asset unless this argument is true.
            Engine.Destroy(obj, true);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? ((Component)target).gameObject;
            go.transform.root.gameObject.keepOnLoad = true;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            // Only components on scene objects are searched, so FindObjectOfType<GameObject>()
            // gives null in this stub, unlike Unity, which can return a GameObject.
            foreach (GameObject go in Engine.AllSceneObjects(false))
            {
                foreach (Component c in go.components)
                {
                    if (c is T)
                    {
                        return (T)(Object)c;
                    }
                }
            }
            return null;
        }
    }
}
