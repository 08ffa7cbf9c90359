using UnityEngine;

/// <summary>
/// Base of a component that exists once. Instance is the one in the scene; when there is none,
/// a GameObject named after the type is made for it and kept across scene loads.
/// </summary>
public class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T instance;

    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<T>();
                if (instance == null)
                {
                    GameObject owner = new GameObject(typeof(T).Name);
                    instance = owner.AddComponent<T>();
                    DontDestroyOnLoad(owner);
                }
            }
            return instance;
        }
    }
}
