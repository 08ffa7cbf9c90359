// Stand-in for the Unity engine's assets: Resources.Load of the text assets under the game's
// Assets/Resources folder, TextAsset and ScriptableObject.
using System;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] content;

        public TextAsset(string text)
        {
            content = System.Text.Encoding.UTF8.GetBytes(text);
        }

        public TextAsset(byte[] bytes)
        {
            content = bytes;
        }

        public string text
        {
            get { return System.Text.Encoding.UTF8.GetString(content); }
        }
    }

    public class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(string className)
        {
            Type type = AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(a => { try { return a.GetTypes(); } catch { return new Type[0]; } })
                .FirstOrDefault(t => t.Name == className && typeof(ScriptableObject).IsAssignableFrom(t));
            return type == null ? null : CreateInstance(type);
        }

        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject o = (ScriptableObject)Activator.CreateInstance(type, true);
            o.name = "";
            return o;
        }

        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }
    }

    public static class Resources
    {
        /// <summary>Set by the host: the folder that holds the game's Assets/Resources.</summary>
        public static string Folder = Path.Combine(AppContext.BaseDirectory, "Assets", "Resources");

        /// <summary>Loads the text asset whose file name, without extension, is the given path.</summary>
        public static Object Load(string path)
        {
            string dir = Path.Combine(Folder, Path.GetDirectoryName(path) ?? "");
            if (!Directory.Exists(dir))
            {
                return null;
            }
            string file = Directory.GetFiles(dir).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == Path.GetFileName(path));
            if (file == null)
            {
                return null;
            }
            // Every file found is returned as a TextAsset of its raw bytes, whatever its type.
            // Unity's Load gives the asset as its own type, such as a texture or a prefab.
            TextAsset asset = new TextAsset(File.ReadAllBytes(file));
            asset.name = Path.GetFileName(path);
            return asset;
        }
    }
}
