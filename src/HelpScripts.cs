using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Small helpers shared by the game's scripts.
/// </summary>
public static class HelpScripts
{
    public static class AppSettings
    {
        /// <summary>The application's version, as the player build reports it.</summary>
        public static string Version
        {
            get { return Application.version; }
        }
    }

    /// <summary>
    /// The direct children of the object, active or not, in hierarchy order.
    /// </summary>
    public static List<GameObject> GetChildren(GameObject parent)
    {
        Transform parentTransform = parent.transform;
        List<GameObject> children = new List<GameObject>(parentTransform.childCount);
        for (int i = 0; i < parentTransform.childCount; i++)
        {
            children.Add(parentTransform.GetChild(i).gameObject);
        }
        return children;
    }

    /// <summary>
    /// Rounds to the nearest ten, halves away from zero: 204 gives 200, 205 and 206 give 210.
    /// Mission targets and skip prices above 100 go through it.
    /// </summary>
    public static float RoundToDecimal(float value)
    {
        return (float)Math.Round(value / 10f, MidpointRounding.AwayFromZero) * 10f;
    }

    /// <summary>
    /// Whether the device reports a network connection (it does not contact any server).
    /// </summary>
    public static bool isInternetConnectionAvaible()
    {
        return Application.internetReachability != NetworkReachability.NotReachable;
    }

    /// <summary>
    /// The items in order, keeping only the first item for each key.
    /// </summary>
    public static IEnumerable<TSource> DistinctBy<TSource, TKey>(IEnumerable<TSource> source, Func<TSource, TKey> keySelector)
    {
        HashSet<TKey> seenKeys = new HashSet<TKey>();
        foreach (TSource item in source)
        {
            if (seenKeys.Add(keySelector(item)))
            {
                yield return item;
            }
        }
    }

    /// <summary>
    /// Puts the list in a random order in place (Fisher-Yates, with UnityEngine.Random).
    /// </summary>
    public static void Shuffle<T>(List<T> list)
    {
        for (int i = list.Count - 1; i > 0; i--)
        {
            int j = UnityEngine.Random.Range(0, i + 1);
            T temp = list[i];
            list[i] = list[j];
            list[j] = temp;
        }
    }
}
