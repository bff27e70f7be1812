using System;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// The player's input, one command a line: what a person would do with the screen and keys. Game time passes only
    /// with `wait` (and one frame after each action).
    /// </summary>
    public static class Commands
    {
        public const string Help =
@"wait <seconds>            let game time pass (unscaled seconds)
click <path>              press a button (the object path from its scene root, e.g. Canvas/MainUI/MenuButtons/Levels)
press <key>               press a key for one frame (R, E, Q, F, Space...)
axis <name> <value>       hold an input axis (Horizontal, Vertical, Mouse X, Mouse Y) at a value
slider <path> <value>     move a slider
toggle <path> on|off      set a toggle
dropdown <path> <index>   choose a dropdown entry
print                     show what the screen shows: the active texts, images and controls
quit                      quit the game";

        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        /// <summary>Runs one command line and returns what it prints (empty for most).</summary>
        public static string Run(string line)
        {
            var parts = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0 || parts[0].StartsWith("#")) return "";
            string arg = parts.Length > 1 ? parts[1].Trim() : "";
            switch (parts[0].ToLowerInvariant())
            {
                case "wait":
                    StandIn.RunSeconds(float.Parse(arg, Inv));
                    return "";
                case "click":
                    return Act(arg, go =>
                    {
                        var b = go.GetComponent<Button>();
                        if (b == null) return "no button at " + arg;
                        if (!b.interactable) return "button not interactable: " + arg;
                        b.onClick.Invoke();
                        return "";
                    });
                case "press":
                    StandIn.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), arg, true));
                    StandIn.Step(1);
                    return "";
                case "axis":
                    {
                        int cut = arg.LastIndexOf(' ');
                        StandIn.SetAxis(arg.Substring(0, cut), float.Parse(arg.Substring(cut + 1), Inv));
                        return "";
                    }
                case "slider":
                    return Act(Before(arg), go => { go.GetComponent<Slider>().value = float.Parse(After(arg), Inv); return ""; });
                case "toggle":
                    return Act(Before(arg), go => { go.GetComponent<Toggle>().isOn = After(arg) == "on"; return ""; });
                case "dropdown":
                    return Act(Before(arg), go => { go.GetComponent<Dropdown>().value = int.Parse(After(arg), Inv); return ""; });
                case "print":
                    return Screen();
                case "quit":
                    Application.Quit();
                    return "";
                case "help":
                    return Help;
                default:
                    return "unknown command: " + parts[0] + " (help lists the commands)";
            }
        }

        static string Before(string arg) { return arg.Substring(0, arg.LastIndexOf(' ')); }
        static string After(string arg) { return arg.Substring(arg.LastIndexOf(' ') + 1); }

        /// <summary>Acts on an active object found by path, then lets one frame pass.</summary>
        static string Act(string path, Func<GameObject, string> action)
        {
            var go = Ui.Find(path);
            if (go == null) return "no object at " + path;
            if (!go.activeInHierarchy) return "not shown: " + path;
            string result = action(go);
            StandIn.Step(1);
            return result;
        }

        /// <summary>The active texts and controls of every loaded scene, one per line with its path.</summary>
        public static string Screen()
        {
            var sb = new StringBuilder();
            foreach (var root in Ui.Roots().ToArray())
                foreach (var t in Ui.ActiveTree(root))
                {
                    string path = Ui.PathOf(t);
                    var text = t.GetComponent<Text>();
                    if (text != null && !string.IsNullOrEmpty(text.text)) sb.AppendLine(path + " = \"" + text.text + "\"");
                    var button = t.GetComponent<Button>();
                    if (button != null) sb.AppendLine(path + " [button" + (button.interactable ? "" : ", disabled") + "]");
                    else if (t.GetComponent<Image>() != null) sb.AppendLine(path + " [image]");
                    var slider = t.GetComponent<Slider>();
                    if (slider != null) sb.AppendLine(path + " [slider " + slider.value.ToString("0.##", Inv) + "]");
                    var toggle = t.GetComponent<Toggle>();
                    if (toggle != null) sb.AppendLine(path + " [toggle " + (toggle.isOn ? "on" : "off") + "]");
                    var dropdown = t.GetComponent<Dropdown>();
                    if (dropdown != null && dropdown.options.Count > 0) sb.AppendLine(path + " [dropdown " + dropdown.options[Mathf.Clamp(dropdown.value, 0, dropdown.options.Count - 1)].text + "]");
                }
            return sb.ToString().TrimEnd();
        }
    }
}
