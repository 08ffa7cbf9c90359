// Stand-in for the cipher of the mission settings file (MissionSettings.xml): no cipher or decoder
// is written for it. DecryptFile returns the file's text as it is, and EncryptFile writes the text
// as it is, so the file is plain XML.
using System.IO;

/// <summary>
/// Reads and writes the mission settings file (see the note at the top of this file).
/// </summary>
public static class CryptoProtect
{
    /// <summary>The file's text, as it is.</summary>
    public static string DecryptFile(string path)
    {
        return File.ReadAllText(path);
    }

    /// <summary>Writes the text to the file, as it is.</summary>
    public static void EncryptFile(string text, string path)
    {
        File.WriteAllText(path, text);
    }
}
