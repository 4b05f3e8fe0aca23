// Stand-in for the Unity engine (UnityEngine): time, input, screen, application, resources,
// player preferences and scene loading. Not Unity's code; a plain replacement so the game's
// scripts run headless. Input is fed by the host through Engine.SetKey / Engine.SetMouse.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's static engine services so the scripts can run headless. The host sets key
    /// and mouse state, and BeginFrame copies that state into the current frame's sets, so Down and
    /// Up compare it against the previous frame. MouseEvents then sends pointer presses to the
    /// colliders under the pointer.
    /// </summary>
    public static class Time
    {
        public static float deltaTime, time, unscaledTime, timeScale = 1, fixedDeltaTime = 0.02f;
        internal static void Reset() { deltaTime = time = unscaledTime = 0; timeScale = 1; fixedDeltaTime = 0.02f; }
    }

    public static class Screen
    {
        public static int width = 1280, height = 720;
    }

    public static class Application
    {
        public static bool isMobilePlatform, isEditor;
        /// <summary>
        /// Only records the address and prints it, where Unity opens it in the system browser.
        /// </summary>
        public static void OpenURL(string url) { Engine.urls.Add(url); Console.WriteLine("open " + url); }
        /// <summary>
        /// Does nothing here, where Unity closes the running player.
        /// </summary>
        public static void Quit() { }
    }

    public static class Debug
    {
        /// <summary>
        /// Log and LogWarning drop their message here, unlike Unity, which writes it to the console
        /// and log.
        /// </summary>
        public static void Log(object o) { }
        public static void LogWarning(object o) { }
        public static void LogError(object o) => Console.Error.WriteLine(o);
    }

    public static class Resources
    {
        public static Object Load(string path, Type type) =>
            Engine.resources.TryGetValue(path, out Object o) && type.IsInstanceOfType(o) ? o : null;
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
    }

    /// <summary>Kept in a plain key=value file, one entry a line.</summary>
    public static class PlayerPrefs
    {
        public static string path = "game.prefs";
        static Dictionary<string, string> values;
        static Dictionary<string, string> Values
        {
            get
            {
                if (values == null)
                {
                    values = new Dictionary<string, string>();
                    if (File.Exists(path))
                        foreach (string l in File.ReadAllLines(path))
                            if (l.IndexOf('=') > 0) values[l.Substring(0, l.IndexOf('='))] = l.Substring(l.IndexOf('=') + 1);
                }
                return values;
            }
        }
        internal static void Reload() => values = null;
        public static int GetInt(string key, int d = 0) => Values.TryGetValue(key, out string v) ? int.Parse(v) : d;
        public static float GetFloat(string key, float d = 0) => Values.TryGetValue(key, out string v) ? float.Parse(v, CultureInfo.InvariantCulture) : d;
        public static void SetInt(string key, int v) => Values[key] = v.ToString();
        public static void SetFloat(string key, float v) => Values[key] = v.ToString("R", CultureInfo.InvariantCulture);
        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void Save() => File.WriteAllLines(path, Values.Select(p => p.Key + "=" + p.Value));
    }

    public enum KeyCode { None, Space, Return, Escape, W, S, A, D, UpArrow, DownArrow, LeftArrow, RightArrow }
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public struct Touch
    {
        public Vector2 position;
        public TouchPhase phase;
        public int fingerId;
    }

    public static class Input
    {
        static HashSet<KeyCode> held = new HashSet<KeyCode>(), now = new HashSet<KeyCode>(), before = new HashSet<KeyCode>();
        public static Vector3 mousePosition;
        internal static bool mouseHeld;
        static bool mouseNow, mouseBefore;
        static GameObject pressed;
        /// <summary>Stand-in only: the touches of this frame, set by the host.</summary>
        public static List<Touch> touches = new List<Touch>();

        internal static void Set(KeyCode k, bool down) { if (down) held.Add(k); else held.Remove(k); }
        internal static void Reset() { held.Clear(); now.Clear(); before.Clear(); mouseHeld = mouseNow = mouseBefore = false; touches.Clear(); pressed = null; }
        internal static void BeginFrame()
        {
            before = now; now = new HashSet<KeyCode>(held);
            mouseBefore = mouseNow; mouseNow = mouseHeld;
        }

        public static bool GetKey(KeyCode k) => now.Contains(k);
        public static bool GetKeyDown(KeyCode k) => now.Contains(k) && !before.Contains(k);
        public static bool GetKeyUp(KeyCode k) => !now.Contains(k) && before.Contains(k);
        /// <summary>
        /// Only button 0 is tracked, so every other button reads as never pressed, unlike Unity.
        /// </summary>
        public static bool GetMouseButton(int b) => b == 0 && mouseNow;
        public static bool GetMouseButtonDown(int b) => b == 0 && mouseNow && !mouseBefore;
        public static bool GetMouseButtonUp(int b) => b == 0 && !mouseNow && mouseBefore;
        public static int touchCount => touches.Count;
        public static Touch GetTouch(int i) => touches[i];

        // OnMouseDown/OnMouseDrag/OnMouseUp go to the nearest collider under the pointer.
        internal static void MouseEvents()
        {
            if (GetMouseButtonDown(0))
            {
                Camera cam = Camera.main;
                pressed = null;
                if (cam != null)
                {
                    Vector3 p = cam.ScreenToWorldPoint(mousePosition);
                    pressed = Physics2D.Colliders().Where(c => c.Contains(p)).OrderBy(c => c.transform.position.z).FirstOrDefault()?.gameObject;
                }
                if (pressed) pressed.SendMessage("OnMouseDown");
            }
            else if (GetMouseButton(0) && pressed) pressed.SendMessage("OnMouseDrag");
            else if (GetMouseButtonUp(0) && pressed) { pressed.SendMessage("OnMouseUp"); pressed = null; }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }
    public struct Scene
    {
        public int buildIndex;
    }

    public static class SceneManager
    {
        internal static int active = -1;
        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static Scene GetActiveScene() => new Scene { buildIndex = active };
        public static void LoadScene(int index) => Engine.pendingScene = index;
        internal static void Loaded(int index) => sceneLoaded?.Invoke(new Scene { buildIndex = index }, LoadSceneMode.Single);
        internal static void Clear() { sceneLoaded = null; active = -1; }
    }
}
