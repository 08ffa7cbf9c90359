using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests
{
    /// <summary>Reading the screens the start prints (see HostProcess).</summary>
    static class ScreenText
    {
        /// <summary>Screen 0 is the one after the start; screen i the one printed after command i (every command
        /// must have found its target).</summary>
        public static List<string[]> Screens(string output)
        {
            Assert.DoesNotContain("not on screen", output);
            return HostProcess.Screens(output).Skip(1).ToList();
        }

        public static string Commands(IEnumerable<string> commands)
        {
            return string.Join("\n", commands) + "\nquit\n";
        }

        public static string Commands(params string[] commands)
        {
            return Commands((IEnumerable<string>)commands);
        }

        /// <summary>The texts of the visible labels of that name, in screen order.</summary>
        public static string[] Labels(string[] screen, string name)
        {
            return screen.Where(l => l.StartsWith("label " + name + ": ")).Select(l => l.Substring(name.Length + 8)).ToArray();
        }

        public static string Label(string[] screen, string name)
        {
            return Labels(screen, name).First();
        }

        public static int Status(string[] screen, string key)
        {
            return int.Parse(Regex.Match(screen.Last(l => l.StartsWith("status")), key + @"=(\d+)").Groups[1].Value);
        }

        public static string State(string[] screen)
        {
            return Regex.Match(screen.Last(l => l.StartsWith("status")), @"state=(\w+)").Groups[1].Value;
        }

        public static int Coins(string[] screen)
        {
            return Status(screen, "coins");
        }

        public static bool Playing(string[] screen, string clip)
        {
            return screen.Last(l => l.StartsWith("playing:")).Contains(clip);
        }
    }
}
