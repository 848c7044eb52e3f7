// Engine stand-in (not Unity): the frame loop that the host (the example or a test) drives,
// with a fixed time step, and the host's side: scenes, prefabs, input, wiring.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<(Object obj, float due)> pendingDestroys = new List<(Object, float)>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
        internal static bool buildingAssets;
        internal static string pendingScene;
        internal static GameObject pressedUI;

        internal class Invocation { public MonoBehaviour target; public string method; public float due, rate; }

        /// <summary>Exceptions thrown by the game's code during frames (Unity logs them and goes on).</summary>
        public static readonly List<Exception> errors = new List<Exception>();
        /// <summary>Addresses passed to Application.OpenURL.</summary>
        public static readonly List<string> openedUrls = new List<string>();
        public static bool quitRequested;
        /// <summary>The loudness that the built-in microphone hears (0: silence).</summary>
        public static float microphoneLevel;
        public static int frameCount;
        public const float deltaTime = 0.02f;

        /// <summary>Empties the scene and resets time, input, audio devices and the saved preferences' location.</summary>
        public static void Reset(string persistentDataPath = null)
        {
            // an OnDestroy may make new objects: destroy until none is left
            for (int i = 0; i < 10 && roots.Count > 0; i++) foreach (var go in roots.ToArray()) go.DestroyNow();
            roots.Clear(); pendingDestroys.Clear(); invokes.Clear(); scenes.Clear(); assets.Clear();
            errors.Clear(); openedUrls.Clear();
            quitRequested = false; pendingScene = null; pressedUI = null; microphoneLevel = 0; frameCount = 0;
            SceneManagement.SceneManager.active = "";
            Input.Clear();
            Microphone.recording.Clear();
            Random.rng = new System.Random(1);
            Application.persistentDataPath_ = persistentDataPath ?? Application.persistentDataPath_;
            PlayerPrefs.Load();
        }

        public static void RegisterScene(string name, Action build) => scenes[name] = build;
        public static void Register(string path, Object asset) => assets[path] = asset;
        internal static bool IsAsset(Object obj) => assets.Values.Any(a => ReferenceEquals(a, obj) || a is Sprite s && ReferenceEquals(s.texture, obj));

        /// <summary>Builds a prefab (kept out of the scene, like an asset) and registers it for Resources.Load.</summary>
        public static GameObject Prefab(string path, Action<GameObject> build = null)
        {
            buildingAssets = true;
            try
            {
                var go = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
                build?.Invoke(go);
                assets[path] = go;
                return go;
            }
            finally { buildingAssets = false; }
        }

        /// <summary>Joins an event to a listener the way the scene's inspector does, so copies of the object keep it.</summary>
        public static void Wire(UnityEventBase e, Delegate call) => e.persistent.Add(call);

        /// <summary>Loads a scene at once (the host's start).</summary>
        public static void LoadScene(string name) { pendingScene = name; LoadPendingScene(); }

        public static void Tick(int frames = 1)
        {
            for (int i = 0; i < frames; i++) Frame();
        }

        public static void Run(float seconds) => Tick(Mathf.CeilToInt(seconds / deltaTime - 0.001f));

        /// <summary>Runs frames until the condition holds; false if it did not within the time.</summary>
        public static bool RunUntil(Func<bool> condition, float maxSeconds = 60)
        {
            for (float t = 0; t < maxSeconds; t += deltaTime)
            {
                if (condition()) return true;
                Frame();
            }
            return condition();
        }

        // ---- input ----
        public static void PointerDown(Vector3 world) { Input.Set(world); Input.buttonDown = Input.button = true; }
        public static void PointerMove(Vector3 world) => Input.Set(world);
        public static void PointerUp() { Input.button = false; Input.buttonUp = true; }
        public static void KeyDown(KeyCode key) => Input.keysDown.Add(key);

        public static void Tap(Vector3 world)
        {
            PointerDown(world); Frame();
            PointerUp(); Frame();
        }

        public static void Drag(Vector3 from, Vector3 to, int steps = 10)
        {
            PointerDown(from); Frame();
            for (int i = 1; i <= steps; i++) { PointerMove(Vector3.Lerp(from, to, (float)i / steps)); Frame(); }
            PointerUp(); Frame();
        }

        /// <summary>Presses at a point and holds there for the given time.</summary>
        public static void Hold(Vector3 world, float seconds)
        {
            PointerDown(world); Frame();
            Run(seconds);
            PointerUp(); Frame();
        }

        // ---- the frame ----
        static void Frame()
        {
            LoadPendingScene();
            frameCount++;
            foreach (var mb in Behaviours())
                if (!mb.started && Live(mb)) { mb.started = true; mb.SendLifecycle("Start"); }
            EventSystem.Process();
            foreach (var mb in Behaviours())
                if (mb.started && Live(mb)) mb.SendLifecycle("Update");
            RunInvokes();
            RunCoroutines(false);
            foreach (var mb in Behaviours())
                if (mb.started && Live(mb)) mb.SendLifecycle("LateUpdate");
            RunCoroutines(true);
            foreach (var (obj, due) in pendingDestroys.ToArray())
                if (due <= Time.time) { pendingDestroys.Remove((obj, due)); Object.DestroyImmediate(obj); }
            Input.EndFrame();
            LoadPendingScene();
        }

        static bool Live(MonoBehaviour mb) => !mb.destroyed && mb.enabled_ && mb.gameObject.activeInHierarchy;

        static void RunInvokes()
        {
            foreach (var inv in invokes.ToArray())
            {
                int guard = 0;
                while (invokes.Contains(inv) && inv.due <= Time.time + 1e-5f && guard++ < 100)
                {
                    if (!inv.target) { invokes.Remove(inv); break; }
                    if (inv.rate < 0) invokes.Remove(inv); else inv.due += Math.Max(inv.rate, deltaTime);
                    var m = MonoBehaviour.FindMethod(inv.target.GetType(), inv.method);
                    if (m == null) Debug.LogError("Trying to Invoke method: " + inv.target.GetType().Name + "." + inv.method + " couldn't be called.");
                    else Call(m, inv.target, null);
                }
            }
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var mb in Behaviours())
                foreach (var co in mb.coroutines.ToArray())
                    if (co.Ready(endOfFrame)) co.Step();
        }

        internal static object Call(MethodInfo m, object target, object[] args)
        {
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e)
            {
                errors.Add(e.InnerException);
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        static void LoadPendingScene()
        {
            if (pendingScene == null) return;
            string name = pendingScene;
            pendingScene = null;
            foreach (var go in roots.ToArray()) if (!go.dontDestroyOnLoad) go.DestroyNow();
            SceneManagement.SceneManager.active = name;
            if (scenes.TryGetValue(name, out var build)) build();
            else Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
        }

        internal static void AddRoot(GameObject go) { if (!go.inRoots) { go.inRoots = true; roots.Add(go); } }
        internal static void RemoveRoot(GameObject go) { if (go.inRoots) { go.inRoots = false; roots.Remove(go); } }

        // every object in the scene, parents before children
        internal static List<GameObject> AllObjects()
        {
            var l = new List<GameObject>();
            foreach (var r in roots.ToArray()) Walk(r.transform, l);
            return l;
        }
        static void Walk(Transform t, List<GameObject> l)
        {
            l.Add(t.gameObject);
            foreach (var c in t.children) Walk(c, l);
        }

        static List<MonoBehaviour> Behaviours()
        {
            var l = new List<MonoBehaviour>();
            foreach (var go in AllObjects())
                if (go.activeInHierarchy)
                    foreach (var c in go.components) if (c is MonoBehaviour mb) l.Add(mb);
            return l;
        }
    }

    public static class Time
    {
        /// <summary>
        /// Time is the frame count times a fixed 0.02 s, so it moves only when the host runs a
        /// frame; Unity's Time.time and deltaTime follow the real clock and the real frame length.
        /// </summary>
        public static float time => Engine.frameCount * Engine.deltaTime;
        public static float deltaTime => Engine.deltaTime;
    }

    public enum KeyCode { None, Escape, Space, Return }

    public static class Input
    {
        internal static bool button, buttonDown, buttonUp;
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        public static Vector3 mousePosition { get; private set; }
        /// <summary>
        /// The mouse counts as one touch while it is held and on its release frame; Unity's
        /// touchCount counts real touches only.
        /// </summary>
        public static int touchCount => button || buttonUp ? 1 : 0;
        /// <summary>
        /// Only button 0 exists in this stub, so other buttons always read false; Unity reports
        /// them.
        /// </summary>
        public static bool GetMouseButton(int b) => b == 0 && button;
        public static bool GetMouseButtonDown(int b) => b == 0 && buttonDown;
        public static bool GetMouseButtonUp(int b) => b == 0 && buttonUp;
        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);

        internal static void Set(Vector3 world)
        {
            Vector3 s = Camera.main.WorldToScreenPoint(world);
            mousePosition = new Vector3(s.x, s.y, 0);
        }
        internal static void EndFrame() { buttonDown = buttonUp = false; keysDown.Clear(); }
        internal static void Clear() { button = false; EndFrame(); mousePosition = Vector3.zero; }
    }

    public static class Screen
    {
        /// <summary>
        /// A fixed 1024x768 screen; Unity reports the real window or display size.
        /// </summary>
        public static int width => 1024;
        public static int height => 768;
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5.76f;

        /// <summary>The scene's camera tagged MainCamera; a scene without one gets the default camera.</summary>
        public static Camera main
        {
            get
            {
                foreach (var go in Engine.AllObjects())
                    if (go.tag == "MainCamera" && go.activeInHierarchy && go.GetComponent<Camera>() is Camera c) return c;
                // If no active object tagged MainCamera has a Camera, a new camera is made at (0,
                // 0, -10) and returned; Unity's Camera.main gives null instead.
                var cam = new GameObject("Main Camera") { tag = "MainCamera" };
                cam.transform.position = new Vector3(0, 0, -10);
                return cam.AddComponent<Camera>();
            }
        }

        float HalfWidth => orthographicSize * Screen.width / Screen.height;

        /// <summary>
        /// Treats the camera as orthographic and unrotated, so its rotation and any perspective are
        /// ignored, unlike Unity.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 s)
        {
            Vector3 c = transform.position;
            return new Vector3(c.x + (s.x / Screen.width * 2 - 1) * HalfWidth, c.y + (s.y / Screen.height * 2 - 1) * orthographicSize, c.z + s.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 w)
        {
            Vector3 c = transform.position;
            return new Vector3(((w.x - c.x) / HalfWidth + 1) / 2 * Screen.width, ((w.y - c.y) / orthographicSize + 1) / 2 * Screen.height, w.z - c.z);
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem
    {
        /// <summary>
        /// Always the same non-null instance, even when the scene has no EventSystem; in that case
        /// Unity's current is null.
        /// </summary>
        public static EventSystem current { get; } = new EventSystem();

        /// <summary>True when a UI graphic that takes raycasts is under the pointer.</summary>
        public bool IsPointerOverGameObject() => Hit() != null;

        /// <summary>
        /// A graphic counts if it is enabled, is a raycast target and its rect contains the
        /// pointer; no canvas or GraphicRaycaster is needed, unlike in Unity.
        /// </summary>
        static Graphic Hit()
        {
            Vector3 world = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            Graphic top = null;
            foreach (var go in Engine.AllObjects())
                if (go.activeInHierarchy && go.GetComponent<Graphic>() is Graphic g && g.enabled && g.raycastTarget
                    && go.transform is RectTransform rt && rt.ContainsWorld(world))
                    top = g;
            return top;
        }

        // a press and release on the same button clicks it
        internal static void Process()
        {
            if (Input.buttonDown) Engine.pressedUI = Hit()?.gameObject;
            if (!Input.buttonUp || Engine.pressedUI == null) return;
            GameObject pressed = Engine.pressedUI;
            Engine.pressedUI = null;
            var hit = Hit();
            var sel = pressed ? pressed.GetComponentInParent<Selectable>() : null;
            if (sel != null && hit != null && hit.GetComponentInParent<Selectable>() == sel && sel.IsInteractable()) sel.Press();
        }
    }
}
