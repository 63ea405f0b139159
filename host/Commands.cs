// The start: the host's command table (shared/DESIGN.md, "The host"), fed one line at a time.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VRTK;

public class Commands
{
    readonly TextWriter _out;

    public Commands(TextWriter output)
    {
        _out = output;
    }

    static float F(string s)
    {
        return float.Parse(s, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Runs one command. Input commands (key, hold, free, type, click, mouse, mouseclick, move,
    /// hand, turn, press, release, choose) then run one frame so they take effect; wait runs frames.
    /// </summary>
    public void Run(string line)
    {
        line = line.Trim();
        if (line.Length == 0 || line.StartsWith("#"))
        {
            return;
        }
        var parts = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        string cmd = parts[0].ToLowerInvariant();
        string rest = line.Length > parts[0].Length ? line.Substring(parts[0].Length).Trim() : "";
        try
        {
            switch (cmd)
            {
                case "wait":
                    Engine.RunSeconds(F(parts[1]));
                    return;
                case "key":
                    Input.HostKeyDown(Key(parts[1]));
                    break;
                case "hold":
                    Input.HostHold(Key(parts[1]));
                    break;
                case "free":
                    Input.HostFree(Key(parts[1]));
                    break;
                case "type":
                    GUI.HostType(rest);
                    break;
                case "click":
                    Click(rest);
                    break;
                case "choose":
                    Choose(parts[1], string.Join(" ", parts.Skip(2)));
                    break;
                case "point":
                    Point(parts[1], parts.Length > 2 ? int.Parse(parts[2]) : 0);
                    break;
                case "mouse":
                    Input.HostMouse(F(parts[1]), F(parts[2]));
                    break;
                case "mouseclick":
                    Input.HostMouseClick(int.Parse(parts[1]));
                    break;
                case "move":
                    Move(new Vector3(F(parts[1]), F(parts[2]), F(parts[3])));
                    break;
                case "hand":
                    Hand(parts);
                    break;
                case "turn":
                    Controller(parts[1]).transform.rotation = Quaternion.Euler(F(parts[2]), F(parts[3]), F(parts[4]));
                    break;
                case "swing":
                    Swing(parts);
                    return;
                case "press":
                    Events(parts[1]).HostPress(parts[2].ToLowerInvariant());
                    break;
                case "release":
                    Events(parts[1]).HostRelease(parts[2].ToLowerInvariant());
                    break;
                case "show":
                    Show();
                    return;
                case "find":
                    Find(rest);
                    return;
                case "map":
                    Map();
                    return;
                default:
                    _out.WriteLine("unknown command: " + cmd);
                    return;
            }
            Engine.Step();
        }
        catch (Exception e) when (!(e is OutOfMemoryException))
        {
            _out.WriteLine("error in '" + line + "': " + e.GetType().Name + ": " + e.Message);
        }
    }

    static KeyCode Key(string name)
    {
        return (KeyCode)Enum.Parse(typeof(KeyCode), name, true);
    }

    /// <summary>An IMGUI button by its label, else a UI Button (or Toggle) on the active object named name.</summary>
    void Click(string name)
    {
        var go = Active().FirstOrDefault(g => g.name == name && (g.GetComponent<Button>() != null || g.GetComponent<Toggle>() != null));
        if (go != null)
        {
            var b = go.GetComponent<Button>();
            if (b != null)
            {
                b.onClick.Invoke();
                return;
            }
            var t = go.GetComponent<Toggle>();
            t.isOn = !t.isOn;
            return;
        }
        if (GUI.HostClick(name))
        {
            return;
        }
        // A UI Button by the text on it (the editor's block, tile and enemy buttons are clones of one template).
        var labelled = Active().FirstOrDefault(g => g.GetComponent<Button>() != null && g.GetComponentsInChildren<TMP_Text>().Any(t => t.text == name));
        if (labelled != null)
        {
            labelled.GetComponent<Button>().onClick.Invoke();
            return;
        }
        _out.WriteLine("no button " + name);
    }

    /// <summary>
    /// Picks the option whose text is OPTION (or whose index it is) in the dropdown on the object named name,
    /// or sets the slider there to OPTION.
    /// </summary>
    void Choose(string name, string option)
    {
        var go = Active().FirstOrDefault(g => g.name == name && (g.GetComponent<TMP_Dropdown>() != null || g.GetComponent<Slider>() != null));
        if (go == null)
        {
            _out.WriteLine("no dropdown or slider " + name);
            return;
        }
        var s = go.GetComponent<Slider>();
        if (s != null)
        {
            s.value = F(option);
            return;
        }
        var d = go.GetComponent<TMP_Dropdown>();
        int i = d.options.FindIndex(o => string.Equals(o.text, option, StringComparison.OrdinalIgnoreCase));
        if (i < 0 && !int.TryParse(option, out i))
        {
            _out.WriteLine("no option " + option + " in " + name);
            return;
        }
        d.value = i;
    }

    UnlockCompendiumPickupImage _pointed;

    /// <summary>
    /// `point NAME [N]`: an open UI pointer (a VRTK_UIPointer enabled) moves onto the N-th active
    /// object named NAME; as its prefab's event trigger, it calls PointerExit on the last one and
    /// PointerEnter on this one.
    /// </summary>
    void Point(string name, int n)
    {
        var target = Active().Where(g => g.name == name).Select(g => g.GetComponent<UnlockCompendiumPickupImage>()).Where(p => p != null).ElementAtOrDefault(n);
        if (target == null || !Active().Any(g => g.GetComponent<VRTK_UIPointer>() != null && g.GetComponent<VRTK_UIPointer>().enabled))
        {
            _out.WriteLine("nothing to point at: " + name);
            return;
        }
        if (_pointed != null)
        {
            _pointed.PointerExit();
        }
        _pointed = target;
        target.PointerEnter();
    }

    static GameObject Rig()
    {
        return GameObject.FindGameObjectWithTag("CameraRig");
    }

    static void Move(Vector3 pos)
    {
        var rig = Rig();
        rig.transform.position = pos;
        var rb = rig.GetComponent<Rigidbody>();
        if (rb != null)
        {
            rb.velocity = Vector3.zero;
        }
    }

    static GameObject Controller(string side)
    {
        string name = side.ToUpperInvariant().StartsWith("L") ? "LeftController" : "RightController";
        return Active().First(g => g.name == name);
    }

    static VRTK_ControllerEvents Events(string side)
    {
        return Controller(side).GetComponent<VRTK_ControllerEvents>();
    }

    /// <summary>`hand L X Y Z` or `hand L at NAME` (the nearest active object whose name is or holds NAME).</summary>
    void Hand(string[] parts)
    {
        var c = Controller(parts[1]);
        if (parts[2].ToLowerInvariant() == "at")
        {
            string name = string.Join(" ", parts.Skip(3));
            var target = Nearest(name, c.transform.position);
            if (target == null)
            {
                _out.WriteLine("nothing named " + name);
                return;
            }
            c.transform.position = target.transform.position;
            PlaceHand(c);
            return;
        }
        c.transform.position = new Vector3(F(parts[2]), F(parts[3]), F(parts[4]));
        PlaceHand(c);
    }

    /// <summary>The physics hand (HandBase) is placed with its controller, not swept into what is there.</summary>
    static void PlaceHand(GameObject c)
    {
        bool left = c.name.StartsWith("Left");
        foreach (var h in UnityEngine.Object.FindObjectsOfType<HandBase>().Where(h => h.leftHand == left))
        {
            h.controllerPhysics.position = c.transform.position;
        }
    }

    static GameObject Nearest(string name, Vector3 from)
    {
        var exact = Active().Where(g => g.name == name).ToList();
        var list = exact.Count > 0 ? exact : Active().Where(g => g.name.IndexOf(name, StringComparison.OrdinalIgnoreCase) >= 0).ToList();
        return list.Where(g => g.name != "LeftController" && g.name != "RightController")
            .OrderBy(g => Vector3.Distance(g.transform.position, from)).FirstOrDefault();
    }

    /// <summary>Moves a controller by DX DY DZ within one fixed step.</summary>
    static void Swing(string[] parts)
    {
        var c = Controller(parts[1]);
        c.transform.position += new Vector3(F(parts[2]), F(parts[3]), F(parts[4]));
        Engine.Step();
    }

    static IEnumerable<GameObject> Active()
    {
        return Engine.SceneObjects.Where(g => g != null && g.activeInHierarchy);
    }

    /// <summary>
    /// The screen: the IMGUI lines, then every active UI text, TMP text and text mesh, every
    /// dropdown (value and options) and toggle, and every active image with its sprite (and fill
    /// amount when not full), grouped by root object.
    /// </summary>
    public void Show()
    {
        foreach (var l in GUI.ScreenLines)
        {
            _out.WriteLine(l);
        }
        foreach (var line in ScreenItems())
        {
            _out.WriteLine(line);
        }
    }

    /// <summary>How far from the headset world-space UI counts as on screen.</summary>
    public const float ScreenDistance = 12f;

    /// <summary>
    /// Whether the player can see g's UI: no ancestor scaled to zero (closed panels, popped-down
    /// bubbles), and near the headset unless it is on a screen canvas (a root named "...ScreenCanvas").
    /// </summary>
    static bool OnScreen(GameObject g, Vector3? head, Camera view = null)
    {
        for (var t = g.transform; t != null; t = t.parent)
        {
            if (t.localScale.x == 0 && t.localScale.y == 0 && t.localScale.z == 0)
            {
                return false;
            }
        }
        if (g.transform.root.name.EndsWith("ScreenCanvas"))
        {
            return true;
        }
        if (view != null)
        {
            // The room editor's top-down camera fills the screen: what lies under it shows.
            var d = g.transform.position - view.transform.position;
            return d.y < 0 && d.y > -50 && Mathf.Abs(d.x) <= view.orthographicSize * view.aspect && Mathf.Abs(d.z) <= view.orthographicSize;
        }
        return head == null || Vector3.Distance(head.Value, g.transform.position) <= ScreenDistance;
    }

    /// <summary>The UI part of `show`, one line per element.</summary>
    public static List<string> ScreenItems()
    {
        var lines = new List<string>();
        string lastRoot = null;
        var cam = GameObject.FindGameObjectWithTag("MainCamera");
        Vector3? head = cam != null ? cam.transform.position : (Vector3?)null;
        var eye = GameObject.Find("ModderCamera");
        var view = eye != null ? eye.GetComponent<Camera>() : null;
        foreach (var g in Active())
        {
            if (!OnScreen(g, head, view))
            {
                continue;
            }
            string item = null;
            var text = g.GetComponent<Text>();
            var tmp = g.GetComponent<TMP_Text>();
            var mesh = g.GetComponent<TextMesh>();
            var img = g.GetComponent<Image>();
            var drop = g.GetComponent<TMP_Dropdown>();
            var toggle = g.GetComponent<Toggle>();
            if (drop != null)
            {
                item = "[dropdown] " + g.name + ": " + (drop.value >= 0 && drop.value < drop.options.Count ? drop.options[drop.value].text : "")
                    + " (" + string.Join(", ", drop.options.Select(o => o.text)) + ")";
            }
            else if (toggle != null)
            {
                item = "[toggle] " + g.name + ": " + (toggle.isOn ? "on" : "off");
            }
            else if (text != null && text.enabled && !string.IsNullOrEmpty(text.text))
            {
                item = "[text] " + g.name + ": " + text.text;
            }
            else if (tmp != null && tmp.enabled && !string.IsNullOrEmpty(tmp.text))
            {
                item = "[text] " + g.name + ": " + tmp.text;
            }
            else if (mesh != null && !string.IsNullOrEmpty(mesh.text))
            {
                item = "[text] " + g.name + ": " + mesh.text;
            }
            else if (img != null && img.enabled && img.sprite != null)
            {
                item = "[image] " + g.name + ": " + img.sprite.name + (img.fillAmount < 1f ? " fill " + img.fillAmount.ToString("0.##", CultureInfo.InvariantCulture) : "");
            }
            if (item == null)
            {
                continue;
            }
            string root = g.transform.root.name;
            if (root != lastRoot)
            {
                lines.Add("-- " + root);
                lastRoot = root;
            }
            lines.Add(item);
        }
        return lines;
    }

    void Find(string text)
    {
        foreach (var g in Active().Where(g => g.name.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0))
        {
            var p = g.transform.position;
            _out.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0} ({1:0.##}, {2:0.##}, {3:0.##})", g.name, p.x, p.y, p.z));
        }
    }

    /// <summary>The minimap as text, north up: one character per tile (see MapText).</summary>
    void Map()
    {
        foreach (var l in MapText())
        {
            _out.WriteLine(l);
        }
    }

    /// <summary>
    /// The minimap's shown texture, one character per tile: ' ' not seen, '#' wall edge,
    /// '+' corridor, the first letter of the room type for a room (upper case when seen, lower
    /// case when only revealed), '@' the player.
    /// </summary>
    public static List<string> MapText()
    {
        var lines = new List<string>();
        var gh = GameHandler.instance;
        if (gh == null || gh.minimap == null || gh.minimap._finalTex == null || gh.currentWorldGenerator == null)
        {
            lines.Add("(no minimap)");
            return lines;
        }
        var tex = gh.minimap._finalTex;
        int res = Math.Max(1, gh.minimap.resolution);
        int w = tex.width / res, h = tex.height / res;
        var types = gh.currentWorldGenerator.generationDetails.roomTypes;
        int px = Mathf.RoundToInt(gh.playerLiving.transform.position.x / 4f), pz = Mathf.RoundToInt(gh.playerLiving.transform.position.z / 4f);
        for (int z = h - 1; z >= 0; z--)
        {
            var sb = new StringBuilder();
            for (int x = 0; x < w; x++)
            {
                if (x == px && z == pz)
                {
                    sb.Append('@');
                    continue;
                }
                var c = tex.GetPixel(x * res + res / 2, z * res + res / 2);
                sb.Append(MapChar(c, types));
            }
            lines.Add(sb.ToString().TrimEnd());
        }
        return lines;
    }

    static char MapChar(Color c, WorldGeneratorEvolved.GenerationDetails.RoomType[] types)
    {
        if (c.a < 0.01f)
        {
            return ' ';
        }
        if (Near(c, Color.black))
        {
            return '#';
        }
        if (Near(c, Color.grey))
        {
            return '+';
        }
        if (Near(c, Color.grey * 0.5f))
        {
            return '.';
        }
        foreach (var t in types)
        {
            if (Near(c, t.minimapColor))
            {
                return char.ToUpperInvariant(t.identifier[0]);
            }
            if (Near(c, t.minimapColor * 0.5f))
            {
                return char.ToLowerInvariant(t.identifier[0]);
            }
        }
        return '?';
    }

    static bool Near(Color a, Color b)
    {
        return Mathf.Abs(a.r - b.r) < 0.02f && Mathf.Abs(a.g - b.g) < 0.02f && Mathf.Abs(a.b - b.b) < 0.02f;
    }
}
