using System;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Tests
{
    /// <summary>A fresh device for rule tests: a data folder with the shipped StreamingAssets, as the host makes
    /// it, and the shipped migrations.</summary>
    static class Device
    {
        public static string NewDataFolder()
        {
            string data = Path.Combine(Path.GetTempPath(), "runner-test-" + Guid.NewGuid().ToString("N"));
            string streaming = Path.Combine(data, "StreamingAssets");
            Directory.CreateDirectory(streaming);
            foreach (string file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Assets", "StreamingAssets")))
            {
                File.Copy(file, Path.Combine(streaming, Path.GetFileName(file)));
            }
            Application.persistentDataPath = data;
            Application.streamingAssetsPath = streaming;
            return data;
        }

        public static TextAsset[] Migrations()
        {
            return Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Assets", "Migrations"))
                .OrderBy(f => new Version(Path.GetFileNameWithoutExtension(f)))
                .Select(f => new TextAsset(File.ReadAllText(f)) { name = Path.GetFileNameWithoutExtension(f) })
                .ToArray();
        }

        /// <summary>A fresh data folder with the database created and seeded by the migrations.</summary>
        public static string NewDatabase()
        {
            string data = NewDataFolder();
            DbHelper.InitDb(Migrations());
            return data;
        }
    }
}
