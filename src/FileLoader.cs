using System.IO;
using UnityEngine;

/// <summary>
/// Files of the game's own data under Application.persistentDataPath. Paths given to it are
/// relative to that folder ("/socialData/avatar/" or "MissionSettings.xml"); a path that already
/// starts with the folder is taken as it is. CheckFileForExisting and DeleteDirectory take full
/// paths.
/// </summary>
public static class FileLoader
{
    public enum LoadingState
    {
        Loaded,
        NotFound
    }

    public static string GetFullApplicationPath()
    {
        return Application.persistentDataPath;
    }

    public static string GetFullFilePath(string path)
    {
        string root = GetFullApplicationPath();
        if (path.StartsWith(root))
        {
            return path;
        }
        return root + "/" + path.TrimStart('/');
    }

    /// <summary>Whether the folder exists under persistentDataPath.</summary>
    public static bool CheckDirectoryForExisting(string path)
    {
        return Directory.Exists(GetFullFilePath(path));
    }

    public static bool CheckFileForExisting(string fullPath)
    {
        return File.Exists(fullPath);
    }

    /// <summary>
    /// Creates the folder a file is written to, if it is missing: the path itself when it ends
    /// with "/", otherwise the folder the file is in.
    /// </summary>
    public static void CheckFilePathForWriting(string path)
    {
        string fullPath = GetFullFilePath(path);
        string directory = fullPath.EndsWith("/") ? fullPath : Path.GetDirectoryName(fullPath);
        Directory.CreateDirectory(directory);
    }

    /// <summary>Deletes the folder and everything in it.</summary>
    public static void DeleteDirectory(string fullPath)
    {
        Directory.Delete(fullPath, true);
    }

    /// <summary>Reads a saved texture file's bytes; a missing file gives NotFound and null bytes.</summary>
    public static LoadingState LoadTextureFile(string path, out byte[] data)
    {
        string fullPath = GetFullFilePath(path);
        if (!File.Exists(fullPath))
        {
            data = null;
            return LoadingState.NotFound;
        }
        data = File.ReadAllBytes(fullPath);
        return LoadingState.Loaded;
    }

    /// <summary>Writes the encoded texture, creating its folder if needed.</summary>
    public static void SaveTextureFile(string path, byte[] data)
    {
        CheckFilePathForWriting(path);
        File.WriteAllBytes(GetFullFilePath(path), data);
    }
}
