// Stand-in for the Unity engine: input fed by the host (Input, KeyCode), IMGUI drawn onto a text
// screen (GUI, GUISkin, GUIStyle, GUIUtility), Screen and TextMesh (UnityEngine).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    // Values as Unity numbers them; the mouse buttons follow each other.
    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Return = 13,
        Escape = 27,
        Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        KeypadEnter = 271,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303,
        LeftShift = 304,
        RightControl = 305,
        LeftControl = 306,
        Mouse0 = 323, Mouse1, Mouse2
    }

    /// <summary>
    /// Keys, mouse buttons, mouse position and axes. The host queues input with the Host* methods;
    /// Input.BeginFrame (called by the engine loop at the start of each frame) turns the queue into
    /// this frame's state. Mouse buttons are the keys Mouse0..Mouse2.
    /// </summary>
    public static class Input
    {
        private static readonly HashSet<KeyCode> _held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> _down = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> _up = new HashSet<KeyCode>();
        // Keys pressed for one frame: released at the next BeginFrame.
        private static readonly HashSet<KeyCode> _releaseNext = new HashSet<KeyCode>();
        private static readonly List<KeyCode> _queuedPress = new List<KeyCode>();
        private static readonly List<KeyCode> _queuedHold = new List<KeyCode>();
        private static readonly List<KeyCode> _queuedFree = new List<KeyCode>();
        // Axes set this frame ("Mouse ..." axes are deltas: they last one frame).
        private static readonly Dictionary<string, float> _axes = new Dictionary<string, float>();
        private static readonly Dictionary<string, float> _queuedAxes = new Dictionary<string, float>();
        private static Vector3 _mousePosition;

        public static Vector3 mousePosition
        {
            get { return _mousePosition; }
        }

        public static Vector2 mouseScrollDelta
        {
            get { return new Vector2(0f, GetAxis("Mouse ScrollWheel")); }
        }

        public static bool GetKey(KeyCode key)
        {
            return _held.Contains(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return _down.Contains(key);
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return _up.Contains(key);
        }

        public static bool GetMouseButton(int button)
        {
            return GetKey(MouseKey(button));
        }

        public static bool GetMouseButtonDown(int button)
        {
            return GetKeyDown(MouseKey(button));
        }

        public static bool GetMouseButtonUp(int button)
        {
            return GetKeyUp(MouseKey(button));
        }

        public static float GetAxis(string axisName)
        {
            float v;
            return _axes.TryGetValue(axisName, out v) ? v : 0f;
        }

        public static float GetAxisRaw(string axisName)
        {
            return GetAxis(axisName);
        }

        private static KeyCode MouseKey(int button)
        {
            if (button < 0 || button > 2)
            {
                throw new ArgumentException("Invalid mouse button index " + button);
            }
            return KeyCode.Mouse0 + button;
        }

        // ---- host side ----

        /// <summary>Presses the key for one frame: down and held next frame, up the frame after.</summary>
        public static void HostKeyDown(KeyCode key)
        {
            _queuedPress.Add(key);
        }

        /// <summary>Holds the key from the next frame until HostFree.</summary>
        public static void HostHold(KeyCode key)
        {
            _queuedHold.Add(key);
        }

        /// <summary>Lets a held key go: up on the next frame.</summary>
        public static void HostFree(KeyCode key)
        {
            _queuedFree.Add(key);
        }

        /// <summary>Moves the mouse to screen pixel (x, y), origin bottom left.</summary>
        public static void HostMouse(float x, float y)
        {
            _mousePosition = new Vector3(x, y, 0f);
        }

        /// <summary>Clicks mouse button 0, 1 or 2 for one frame.</summary>
        public static void HostMouseClick(int button)
        {
            HostKeyDown(MouseKey(button));
        }

        /// <summary>Sets an axis from the next frame; "Mouse ..." axes last that one frame only.</summary>
        public static void HostAxis(string name, float value)
        {
            _queuedAxes[name] = value;
        }

        /// <summary>Called by the engine loop first thing each frame.</summary>
        public static void BeginFrame()
        {
            _down.Clear();
            _up.Clear();
            foreach (KeyCode k in _releaseNext)
            {
                if (_held.Remove(k))
                {
                    _up.Add(k);
                }
            }
            _releaseNext.Clear();
            foreach (KeyCode k in _queuedFree)
            {
                if (_held.Remove(k))
                {
                    _up.Add(k);
                }
            }
            foreach (KeyCode k in _queuedPress)
            {
                if (_held.Add(k))
                {
                    _down.Add(k);
                    _releaseNext.Add(k);
                }
            }
            foreach (KeyCode k in _queuedHold)
            {
                if (_held.Add(k))
                {
                    _down.Add(k);
                }
                // A hold after a one-frame press of the same key keeps it held.
                _releaseNext.Remove(k);
            }
            _queuedFree.Clear();
            _queuedPress.Clear();
            _queuedHold.Clear();
            foreach (KeyValuePair<string, float> a in _queuedAxes)
            {
                _axes[a.Key] = a.Value;
            }
            _queuedAxes.Clear();
        }

        /// <summary>Called by the engine loop last thing each frame: the frame's edges are over.</summary>
        public static void EndFrame()
        {
            _down.Clear();
            _up.Clear();
            List<string> deltas = new List<string>();
            foreach (string name in _axes.Keys)
            {
                if (name.StartsWith("Mouse ", StringComparison.Ordinal))
                {
                    deltas.Add(name);
                }
            }
            foreach (string name in deltas)
            {
                _axes.Remove(name);
            }
        }

        /// <summary>Forgets all input (Engine.Reset calls it).</summary>
        public static void Reset()
        {
            _held.Clear();
            _down.Clear();
            _up.Clear();
            _releaseNext.Clear();
            _queuedPress.Clear();
            _queuedHold.Clear();
            _queuedFree.Clear();
            _axes.Clear();
            _queuedAxes.Clear();
            _mousePosition = Vector3.zero;
        }
    }

    public static class Screen
    {
        public static int width
        {
            get { return 1920; }
        }

        public static int height
        {
            get { return 1080; }
        }
    }

    public class GUIStyle
    {
        public int fontSize;
    }

    public class GUISkin
    {
        public GUIStyle label = new GUIStyle();
        public GUIStyle button = new GUIStyle();
        public GUIStyle textArea = new GUIStyle();
    }

    /// <summary>
    /// IMGUI drawn onto a text screen. Each OnGUI pass (between BeginOnGUI and EndOnGUI) records
    /// what it draws; ScreenLines is what the last completed pass drew. The host clicks a button by
    /// its label and types into the text area; both act on the next pass.
    /// </summary>
    public static class GUI
    {
        private static GUISkin _skin = new GUISkin();
        private static List<string> _drawing = new List<string>();
        private static List<string> _lastPass = new List<string>();
        private static readonly List<string> _queuedClicks = new List<string>();
        private static readonly List<string> _passClicks = new List<string>();
        private static string _queuedType;
        private static string _passType;

        public static GUISkin skin
        {
            get { return _skin; }
            set { _skin = value ?? new GUISkin(); }
        }

        public static void Label(Rect position, string text)
        {
            _drawing.Add("[label] " + text);
        }

        public static bool Button(Rect position, string text)
        {
            _drawing.Add("[button] " + text);
            for (int i = 0; i < _passClicks.Count; i++)
            {
                if (SameLabel(_passClicks[i], text))
                {
                    _passClicks.RemoveAt(i);
                    return true;
                }
            }
            return false;
        }

        public static string TextArea(Rect position, string text)
        {
            string value = text ?? "";
            if (_passType != null)
            {
                value = value + _passType + "\n";
                _passType = null;
            }
            _drawing.Add("[textarea] " + value);
            return value;
        }

        // ---- host side ----

        /// <summary>What the last completed OnGUI pass drew: "[label] ..", "[button] ..", "[textarea] ..".</summary>
        public static IReadOnlyList<string> ScreenLines
        {
            get { return _lastPass; }
        }

        /// <summary>
        /// The next pass's GUI.Button with this label (surrounding spaces ignored) returns true once.
        /// Returns whether the last pass drew such a button.
        /// </summary>
        public static bool HostClick(string label)
        {
            _queuedClicks.Add(label);
            foreach (string line in _lastPass)
            {
                if (line.StartsWith("[button] ", StringComparison.Ordinal) && SameLabel(label, line.Substring(9)))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>The next pass's first GUI.TextArea returns its value + text + "\n" (Enter).</summary>
        public static void HostType(string text)
        {
            _queuedType = (_queuedType ?? "") + text;
        }

        /// <summary>Called by the engine loop before the OnGUI calls of a frame.</summary>
        public static void BeginOnGUI()
        {
            _drawing = new List<string>();
            _passClicks.Clear();
            _passClicks.AddRange(_queuedClicks);
            _queuedClicks.Clear();
            _passType = _queuedType;
            _queuedType = null;
        }

        /// <summary>Called by the engine loop after the OnGUI calls; clicks and typing not used are dropped.</summary>
        public static void EndOnGUI()
        {
            _lastPass = _drawing;
            _drawing = new List<string>();
            _passClicks.Clear();
            _passType = null;
        }

        /// <summary>Forgets the screen and pending host input (Engine.Reset calls it).</summary>
        public static void Reset()
        {
            _skin = new GUISkin();
            _drawing = new List<string>();
            _lastPass = new List<string>();
            _queuedClicks.Clear();
            _passClicks.Clear();
            _queuedType = null;
            _passType = null;
        }

        private static bool SameLabel(string a, string b)
        {
            return string.Equals((a ?? "").Trim(), (b ?? "").Trim(), StringComparison.Ordinal);
        }
    }

    /// <summary>IMGUI focus: the host types into the text area without focusing it, so no control holds the keyboard.</summary>
    public static class GUIUtility
    {
        public static int keyboardControl { get; set; }
    }

    /// <summary>3D text: keeps its text and color.</summary>
    public class TextMesh : Component
    {
        public string text = "";
        public Color color = Color.white;
    }
}
