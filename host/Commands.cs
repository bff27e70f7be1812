using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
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
pointer <path> down|drag|up [x y]
                          touch a control at screen pixel x y, move the finger, lift it (a joystick, a fire button)
call <path> <Component>.<method> [args...]
                          call a public or [ContextMenu] method of a component (or GameObject) as an inspector
                          button, a context menu or a UnityEvent does, or the editor's OnDrawGizmos
                          (bool/int/float/string args); prints its result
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
                    return Act(arg, go => Operate<Button>(go, arg, b =>
                    {
                        // A press lands on the topmost button over this one (an overlay such as a level's Lock), as the EventSystem's raycast does.
                        var top = Ui.ActiveTree(go.transform).Select(t => t.GetComponent<Button>()).Last(x => x != null);
                        if (top != b) return "the press lands on " + Ui.PathOf(top.transform) + ", which lies over " + arg;
                        b.onClick.Invoke();
                        return "";
                    }));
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
                    return Act(Before(arg), go => Operate<Slider>(go, Before(arg), c => { c.value = float.Parse(After(arg), Inv); return ""; }));
                case "toggle":
                    return Act(Before(arg), go => Operate<Toggle>(go, Before(arg), c => { c.isOn = After(arg) == "on"; return ""; }));
                case "dropdown":
                    return Act(Before(arg), go => Operate<Dropdown>(go, Before(arg), c => { c.value = int.Parse(After(arg), Inv); return ""; }));
                case "call":
                    return Call(arg.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
                case "pointer":
                    {
                        var p = arg.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                        var data = new UnityEngine.EventSystems.PointerEventData(null);
                        if (p.Length > 3) data.position = new Vector2(float.Parse(p[2], Inv), float.Parse(p[3], Inv));
                        return Act(p[0], go => Pointer(go, p[1], data));
                    }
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

        /// <summary>Operates a control, unless it is not interactable: then the user cannot, as in Unity's UI.</summary>
        static string Operate<T>(GameObject go, string path, Func<T, string> action) where T : Selectable
        {
            var control = go.GetComponent<T>();
            string kind = typeof(T).Name.ToLowerInvariant();
            if (control == null) return "no " + kind + " at " + path;
            if (!control.interactable) return kind + " not interactable: " + path;
            return action(control);
        }

        /// <summary>The messages the editor sends to scripts in a scene, which `call` reaches as it reaches public methods.</summary>
        static readonly string[] EditorMessages = { "OnDrawGizmos" };

        /// <summary>
        /// `call`: the path is the longest run of words naming an object (names may hold spaces) followed by
        /// Type.method; the first method of that name (public, [ContextMenu] or an editor message) whose parameters take the arguments wins,
        /// string parameters last. One frame passes after the call.
        /// </summary>
        static string Call(string[] words)
        {
            for (int i = words.Length - 1; i >= 1; i--)
            {
                int dot = words[i].LastIndexOf('.');
                var go = dot > 0 ? Ui.Find(string.Join(" ", words, 0, i).Trim('"')) : null;
                if (go == null) continue;
                string type = words[i].Substring(0, dot), name = words[i].Substring(dot + 1);
                object target = type == "GameObject" ? go : go.GetComponents<Component>().FirstOrDefault(c => c.GetType().Name == type);
                if (target == null) return "no " + type + " on " + Ui.PathOf(go.transform);
                var args = words.Skip(i + 1).ToArray();
                var methods = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .Where(m => m.Name == name && (m.IsPublic || m.IsDefined(typeof(ContextMenu), false) || EditorMessages.Contains(m.Name)) && m.GetParameters().Length == args.Length)
                    .OrderBy(m => m.GetParameters().Count(p => p.ParameterType == typeof(string)));
                foreach (var m in methods)
                {
                    var values = m.GetParameters().Select((p, k) => Value(p.ParameterType, args[k])).ToArray();
                    if (values.Contains(null)) continue;
                    object result = null;
                    try { result = m.Invoke(target, values); }
                    catch (TargetInvocationException e) { Debug.LogException(e.InnerException, target as UnityEngine.Object); }
                    StandIn.Step(1);
                    return result == null ? "" : Convert.ToString(result, Inv);
                }
                return "no public, [ContextMenu] or editor message " + type + "." + name + " taking (" + string.Join(" ", args) + ")";
            }
            return "call <path> <Component>.<method> [args...]: no object at that path";
        }

        /// <summary>A word as a bool, int, float or string parameter; null when it does not convert.</summary>
        static object Value(Type type, string word)
        {
            if (type == typeof(string)) return word;
            if (type == typeof(bool)) return bool.TryParse(word, out bool b) ? b : null;
            if (type == typeof(int)) return int.TryParse(word, NumberStyles.Integer, Inv, out int i) ? i : null;
            if (type == typeof(float)) return float.TryParse(word, NumberStyles.Float, Inv, out float f) ? f : null;
            return null;
        }

        /// <summary>`pointer`: raises the pointer handlers of the object's components as the EventSystem does (up, then end of drag).</summary>
        static string Pointer(GameObject go, string phase, UnityEngine.EventSystems.PointerEventData data)
        {
            foreach (var c in go.GetComponents<Component>())
            {
                if (phase == "down" && c is UnityEngine.EventSystems.IPointerDownHandler down) down.OnPointerDown(data);
                if (phase == "drag" && c is UnityEngine.EventSystems.IDragHandler drag) drag.OnDrag(data);
                if (phase == "up" && c is UnityEngine.EventSystems.IPointerUpHandler up) up.OnPointerUp(data);
                if (phase == "up" && c is UnityEngine.EventSystems.IEndDragHandler end) end.OnEndDrag(data);
            }
            return "";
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
