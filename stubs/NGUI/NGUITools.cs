// A small replacement of NGUI's NGUITools (outside code that can't be had), written from the game's
// callers: adding a prefab under a parent, destroying, finding a component up the hierarchy.
using UnityEngine;

public static class NGUITools
{
    /// <summary>Instantiates the prefab under the parent, on the parent's layer, at local position zero,
    /// rotation identity and scale one.</summary>
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        GameObject go = parent == null ? Object.Instantiate(prefab) : Object.Instantiate(prefab, parent.transform);
        if (parent != null)
        {
            Transform t = go.transform;
            t.localPosition = Vector3.zero;
            t.localRotation = Quaternion.identity;
            t.localScale = Vector3.one;
            go.layer = parent.layer;
        }
        return go;
    }

    /// <summary>Destroys the object; a GameObject (or a Transform's object) is first taken from its
    /// parent, so the parent's childCount drops at once.</summary>
    public static void Destroy(Object obj)
    {
        if (obj == null)
        {
            return;
        }
        GameObject go = obj is Transform ? ((Transform)obj).gameObject : obj as GameObject;
        if (go != null)
        {
            go.transform.parent = null;
            Object.Destroy(go);
        }
        else
        {
            Object.Destroy(obj);
        }
    }

    /// <summary>The first T on the transform or one of its parents.</summary>
    public static T FindInParents<T>(Transform trans) where T : Component
    {
        for (Transform t = trans; t != null; t = t.parent)
        {
            T comp = t.GetComponent<T>();
            if (comp != null)
            {
                return comp;
            }
        }
        return null;
    }
}
