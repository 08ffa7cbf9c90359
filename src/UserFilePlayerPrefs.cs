using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>
/// Bools kept in their own file under persistentDataPath, apart from PlayerPrefs (which
/// PlayerPrefs.DeleteAll clears), one "key=1" or "key=0" line each. SetBool writes the file at
/// once; a key never set reads false.
/// </summary>
public static class UserFilePlayerPrefs
{
    private static string FilePath
    {
        get { return Path.Combine(Application.persistentDataPath, "UserFilePlayerPrefs.txt"); }
    }

    public static bool GetBool(string key)
    {
        string value;
        return Read().TryGetValue(key, out value) && value == "1";
    }

    public static void SetBool(string key, bool value)
    {
        Dictionary<string, string> values = Read();
        values[key] = value ? "1" : "0";
        Directory.CreateDirectory(Application.persistentDataPath);
        File.WriteAllLines(FilePath, values.Select(x => x.Key + "=" + x.Value));
    }

    private static Dictionary<string, string> Read()
    {
        Dictionary<string, string> values = new Dictionary<string, string>();
        if (File.Exists(FilePath))
        {
            foreach (string line in File.ReadAllLines(FilePath))
            {
                int separator = line.LastIndexOf('=');
                if (separator > 0)
                {
                    values[line.Substring(0, separator)] = line.Substring(separator + 1);
                }
            }
        }
        return values;
    }
}
