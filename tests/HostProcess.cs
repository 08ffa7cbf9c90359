using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace Tests
{
    /// <summary>Runs the start (host/) as a user does: a process reading typed commands, with its own data
    /// folder; returns what it printed.</summary>
    static class HostProcess
    {
        static string postTutorial;

        public static string NewFolder()
        {
            return Path.Combine(Path.GetTempPath(), "runner-host-" + Guid.NewGuid().ToString("N"));
        }

        public static string Run(string data, string commands, IDictionary<string, string> environment = null)
        {
            ProcessStartInfo start = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "Host.dll") + "\" \"" + data + "\"")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                UseShellExecute = false,
            };
            start.Environment.Remove("UNITY_WWW_MAP");
            foreach (KeyValuePair<string, string> pair in environment ?? new Dictionary<string, string>())
            {
                start.Environment[pair.Key] = pair.Value;
            }
            using (Process host = Process.Start(start))
            {
                host.StandardInput.Write(commands.Replace("\r", ""));
                host.StandardInput.Close();
                string output = host.StandardOutput.ReadToEnd();
                if (!host.WaitForExit(300000))
                {
                    host.Kill();
                }
                return output;
            }
        }

        /// <summary>The screens printed, each as its lines.</summary>
        public static List<string[]> Screens(string output)
        {
            return output.Split(new[] { "---- screen ----" }, StringSplitOptions.None).Skip(1)
                .Select(s => s.Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0 && l != "----").ToArray()).ToList();
        }

        /// <summary>The database file the game made in the device's data folder.</summary>
        public static string Database(string data)
        {
            return Directory.GetFiles(Path.Combine(data, "StreamingAssets"), "*.byte").Single();
        }

        public static string Log(string data)
        {
            return File.ReadAllText(Path.Combine(data, "log.txt"));
        }

        /// <summary>A data folder where the tutorial has been ridden to its end (made once, copied for each test).</summary>
        public static string AfterTutorial()
        {
            if (postTutorial == null)
            {
                postTutorial = NewFolder();
                Run(postTutorial, Scripts.FinishTutorial + "quit\n");
            }
            string copy = NewFolder();
            foreach (string file in Directory.GetFiles(postTutorial, "*", SearchOption.AllDirectories))
            {
                string target = Path.Combine(copy, Path.GetRelativePath(postTutorial, file));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
            return copy;
        }
    }
}
