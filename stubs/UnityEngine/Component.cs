// Stand-in for the Unity engine (Component, Behaviour, Transform): parts attached to a GameObject and the
// position/rotation/scale hierarchy with real math.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        GameObject owner;

        internal virtual void Attach(GameObject go)
        {
            owner = go;
        }

        public GameObject gameObject
        {
            get { return owner; }
        }

        public Transform transform
        {
            get { return owner.transform; }
        }

        public override string name
        {
            get { return owner.name; }
            set { owner.name = value; }
        }

        /// <summary>The Unity 4 shortcut to the object's collider.</summary>
        public Collider collider
        {
            get { return owner.GetComponent<Collider>(); }
        }

        public T GetComponent<T>()
        {
            return owner.GetComponent<T>();
        }

        public T[] GetComponents<T>()
        {
            return owner.GetComponents<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return owner.GetComponentInChildren<T>();
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return owner.GetComponentInChildren<T>(includeInactive);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return owner.GetComponentsInChildren<T>();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return owner.GetComponentsInChildren<T>(includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            return owner.GetComponentInParent<T>();
        }

        /// <summary>Called on a clone made by Instantiate, so that a component can give the clone its own
        /// copies of mutable state (engine components only).</summary>
        internal virtual void OnCloned()
        {
        }
    }

    public class Behaviour : Component
    {
        internal bool enabledValue = true;

        public bool enabled
        {
            get { return enabledValue; }
            set
            {
                if (enabledValue == value)
                {
                    return;
                }
                enabledValue = value;
                Engine.EnabledChanged(this, value);
            }
        }
    }

    public enum Space
    {
        /// <summary>
        /// Only Self is declared, while Unity's Space also has World, so no named value reaches the
        /// world-space branches of Translate and Rotate.
        /// </summary>
        Self
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        Vector3 localPositionValue = Vector3.zero;
        Quaternion localRotationValue = Quaternion.identity;
        Vector3 localScaleValue = Vector3.one;

        public Vector3 localPosition
        {
            get { return localPositionValue; }
            set { localPositionValue = value; }
        }

        public Quaternion localRotation
        {
            get { return localRotationValue; }
            set { localRotationValue = value; }
        }

        public Vector3 localScale
        {
            get { return localScaleValue; }
            set { localScaleValue = value; }
        }

        public Vector3 lossyScale
        {
            get
            {
                Vector3 s = localScaleValue;
                for (Transform p = parentTransform; p != null; p = p.parentTransform)
                {
                    s = Vector3.Scale(s, p.localScaleValue);
                }
                return s;
            }
        }

        public Vector3 position
        {
            get { return parentTransform == null ? localPositionValue : parentTransform.TransformPoint(localPositionValue); }
            set { localPositionValue = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parentTransform == null ? localRotationValue : parentTransform.rotation * localRotationValue; }
            set { localRotationValue = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        public Vector3 forward
        {
            get { return rotation * Vector3.forward; }
        }

        public Vector3 TransformPoint(Vector3 local)
        {
            Vector3 p = localRotationValue * Vector3.Scale(local, localScaleValue) + localPositionValue;
            return parentTransform == null ? p : parentTransform.TransformPoint(p);
        }

        public Vector3 InverseTransformPoint(Vector3 world)
        {
            Vector3 p = parentTransform == null ? world : parentTransform.InverseTransformPoint(world);
            p = Quaternion.Inverse(localRotationValue) * (p - localPositionValue);
            return new Vector3(Div(p.x, localScaleValue.x), Div(p.y, localScaleValue.y), Div(p.z, localScaleValue.z));
        }

        static float Div(float a, float b)
        {
            return b == 0 ? 0 : a / b;
        }

        public Transform parent
        {
            get { return parentTransform; }
            set { SetParent(value, true); }
        }

        public Transform root
        {
            get
            {
                Transform t = this;
                while (t.parentTransform != null)
                {
                    t = t.parentTransform;
                }
                return t;
            }
        }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            if (parentTransform == newParent)
            {
                return;
            }
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            Vector3 worldScale = lossyScale;
            bool wasActive = gameObject.activeInHierarchy;
            if (parentTransform != null)
            {
                parentTransform.children.Remove(this);
            }
            else
            {
                Engine.RemoveRoot(gameObject);
            }
            parentTransform = newParent;
            if (newParent != null)
            {
                newParent.children.Add(this);
            }
            else if (!gameObject.isAsset)
            {
                Engine.AddRoot(gameObject);
            }
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
                Vector3 parentScale = newParent == null ? Vector3.one : newParent.lossyScale;
                localScaleValue = new Vector3(Div(worldScale.x, parentScale.x), Div(worldScale.y, parentScale.y), Div(worldScale.z, parentScale.z));
            }
            bool isActive = gameObject.activeInHierarchy;
            if (wasActive != isActive)
            {
                Engine.ActiveChanged(gameObject, isActive);
            }
        }

        public int childCount
        {
            get { return children.Count; }
        }

        public Transform GetChild(int index)
        {
            // An index outside 0 to childCount - 1 throws the list's ArgumentOutOfRangeException
            // here, while Unity throws a UnityException saying the child is out of bounds.
            return children[index];
        }

        public void SetAsLastSibling()
        {
            // A root object keeps its place here, while Unity moves a root to the end of its
            // scene's list of root objects.
            if (parentTransform != null)
            {
                parentTransform.children.Remove(this);
                parentTransform.children.Add(this);
            }
        }

        public void Translate(Vector3 translation)
        {
            Translate(translation, Space.Self);
        }

        public void Translate(Vector3 translation, Space relativeTo)
        {
            position += relativeTo == Space.Self ? rotation * translation : translation;
        }

        public void Rotate(Vector3 eulerAngles)
        {
            Rotate(eulerAngles, Space.Self);
        }

        public void Rotate(Vector3 eulerAngles, Space relativeTo)
        {
            Quaternion q = Quaternion.Euler(eulerAngles);
            if (relativeTo == Space.Self)
            {
                localRotationValue = localRotationValue * q;
            }
            else
            {
                rotation = q * rotation;
            }
        }

        public void Rotate(Vector3 axis, float angle)
        {
            localRotationValue = localRotationValue * Quaternion.AngleAxis(angle, axis);
        }

        public IEnumerator GetEnumerator()
        {
            // Enumerates a copy of the child list taken at the call, so children reparented or
            // destroyed inside a foreach are still visited; Unity's enumerator walks the live list
            // by index and can skip them.
            return children.ToArray().GetEnumerator();
        }

        internal void CopyLocalFrom(Transform other)
        {
            localPositionValue = other.localPositionValue;
            localRotationValue = other.localRotationValue;
            localScaleValue = other.localScaleValue;
        }
    }
}
