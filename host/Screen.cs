/*
 * Turns the active scene objects into text and finds the targets of tap commands. Visible keeps
 * objects active in the hierarchy, in Engine's order, so a hidden parent hides its children.
 * FindClickable matches a name or a path suffix among the clickable ones and takes the last match.
 * Print walks the same list, writing labels, images, UI texts and buttons, then a status line and
 * the playing clips.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Host
{
    /// <summary>What the device's screen shows, as text: the visible labels, the buttons that take a tap, and a
    /// status line of the game state.</summary>
    public static class Screen
    {
        static IEnumerable<GameObject> Visible()
        {
            return Engine.AllSceneObjects(false).Where(g => g.activeInHierarchy);
        }

        static bool IsClickable(GameObject go)
        {
            Collider c = go.GetComponent<Collider>();
            // Needs an enabled collider plus a UIButton or UIEventListener. Main-menu buttons,
            // whose colliders start disabled, don't count until their controller enables them.
            return c != null && c.enabled && (go.GetComponent<UIButton>() != null || go.GetComponent<UIEventListener>() != null);
        }

        static string PathOf(GameObject go)
        {
            // Builds the slash path from the root, e.g. "…/Top/btnPause" for the HUD's pause
            // button.
            string path = go.name;
            for (Transform t = go.transform.parent; t != null; t = t.parent)
            {
                path = t.name + "/" + path;
            }
            return path;
        }

        /// <summary>The last clickable object on screen whose name, or path ending, is the given name: the
        /// latest pop-up lies on top.</summary>
        public static GameObject FindClickable(string name)
        {
            // "tap Top/btnPause" matches through the path ending "/Top/btnPause". When several
            // objects match, the last in Visible's order wins.
            return Visible().Where(IsClickable).LastOrDefault(g => g.name == name || PathOf(g).EndsWith("/" + name));
        }

        public static void Print(TextWriter output)
        {
            output.WriteLine("---- screen ----");
            foreach (GameObject go in Visible())
            {
                foreach (UILabel label in go.GetComponents<UILabel>())
                {
                    if (label.enabled && !string.IsNullOrEmpty(label.text))
                    {
                        // Newlines are escaped so each label stays on one output line.
                        output.WriteLine("label " + go.name + ": " + label.text.Replace("\n", "\\n"));
                    }
                }
                foreach (UnityEngine.UI.Image image in go.GetComponents<UnityEngine.UI.Image>())
                {
                    if (image.enabled)
                    {
                        // Fill is shown in whole percent, e.g. fillAmount 0.456 prints "46%".
                        output.WriteLine("image " + go.name + ": " + Mathf.RoundToInt(image.fillAmount * 100) + "%");
                    }
                }
                foreach (UnityEngine.UI.Text text in go.GetComponents<UnityEngine.UI.Text>())
                {
                    if (text.enabled && !string.IsNullOrEmpty(text.text))
                    {
                        output.WriteLine("label " + go.name + ": " + text.text);
                    }
                }
                if (IsClickable(go))
                {
                    output.WriteLine("button " + go.name);
                }
            }
            PlayerState player = DataManager.playerState;
            output.WriteLine(string.Format("status: state={0} distance={1:F0} score={2:F0} coins={3} wrenches={4}",
                GameManager.gameState, player.Distance, player.CurrentScores, DbHelper.IsInit ? player.CoinCountTotal : 0, DbHelper.IsInit ? player.KeyCount : 0));
            // Names the clip of every playing AudioSource on a visible object.
            output.WriteLine("playing: " + string.Join(", ", Visible().SelectMany(g => g.GetComponents<AudioSource>())
                .Where(a => a.isPlaying).Select(a => a.clip.name)));
            output.WriteLine("----");
            // Flushing makes each screen reach the reader before the next command is read.
            output.Flush();
        }
    }
}
