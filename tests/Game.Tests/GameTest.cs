using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// Base of every test: a fresh engine, time, saved preferences and singletons; builds scenes from a
    /// compact description and plays the player's part (taps, drags, holds).
    /// </summary>
    public abstract class GameTest : IDisposable
    {
        /// <summary>
        /// A separate folder per test keeps saved preferences from one test out of the next;
        /// Dispose deletes it.
        /// </summary>
        protected readonly string dataPath = Path.Combine(Path.GetTempPath(), "cake-tests-" + Guid.NewGuid().ToString("N"));
        static readonly Assembly game = typeof(GameManager).Assembly;

        protected GameTest()
        {
            ResetStatics();
            Engine.Reset(dataPath);
            RegisterCommonPrefabs();
        }

        // the prefabs that steps load: the hint finger (hidden until a hint shows it), the particles, the shop lock
        static void RegisterCommonPrefabs()
        {
            Engine.Prefab("Prefabs/Finger/finger", go => { go.AddComponent<SpriteRenderer>(); go.SetActive(false); });
            foreach (var name in new[] { "Dec", "Bit", "Dip", "Smoke2", "Peanuts", "TouchSugar" })
                Engine.Prefab("Particle/Prefab/" + name, go => go.AddComponent<Particle2DSystem>());
            Engine.Prefab("Prefabs/ShopLock");
        }

        public virtual void Dispose()
        {
            Engine.Reset(dataPath);
            // The folder exists only if something was saved, and Directory.Delete throws on a
            // missing path.
            if (Directory.Exists(dataPath)) Directory.Delete(dataPath, true);
        }

        // singletons, listeners and object lists kept in static fields of the game's classes
        static void ResetStatics()
        {
            foreach (var t in game.GetTypes())
                foreach (var f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    // Constants cannot be set, and static fields of an open generic type cannot be
                    // read without type arguments.
                    if (f.IsLiteral || t.IsGenericTypeDefinition) continue;
                    // A writable reference field that can hold its own declaring type, such as a
                    // singleton Instance, is nulled.
                    if (!f.IsInitOnly && !f.FieldType.IsValueType && f.FieldType.IsAssignableFrom(t)) f.SetValue(null, null);
                    else if (HoldsObjectsOrListeners(f.FieldType))
                    {
                        // Read-only collections cannot be replaced, so only lists and dictionaries
                        // are emptied in place; other collection types and null values are left as
                        // they are.
                        if (f.GetValue(null) is IList l) l.Clear();
                        else if (f.GetValue(null) is IDictionary d) d.Clear();
                    }
                }
        }

        /// <summary>
        /// True when any type argument is a Unity object or a delegate, e.g. List&lt;GameObject&gt;
        /// or Dictionary&lt;string, Action&gt;.
        /// </summary>
        static bool HoldsObjectsOrListeners(Type t) =>
            t.IsGenericType && t.GetGenericArguments().Any(a => typeof(UnityEngine.Object).IsAssignableFrom(a) || typeof(Delegate).IsAssignableFrom(a));

        /// <summary>
        /// Builds objects from lines "path [Component ...] [@x,y[,z]] [-] [field=path[,path...] ...]":
        /// the path's parents are made as needed; '-' leaves the object inactive; field=... sets a field of
        /// one of its components to objects found by path (relative to the object, or absolute with '/'), or to a
        /// number, text or vector ("2:3").
        /// Public object fields left empty are then filled with a descendant of the same name.
        /// Components get Awake/OnEnable only once everything is built and wired, as in a loaded scene.
        /// </summary>
        protected GameObject Build(string description, string ns = null)
        {
            // objects new under an active parent wait in an inactive holder until they are wired
            building = new Dictionary<string, GameObject>();
            staged = new List<(GameObject, Transform)>();
            holder = new GameObject("[build]");
            // The holder is inactive, so objects parked under it get no Awake or OnEnable until
            // they move to their real parent.
            holder.SetActive(false);
            var made = new List<GameObject>();
            var inactive = new HashSet<GameObject>();
            var fields = new List<(GameObject, string, string)>();
            GameObject first = null;
            foreach (var raw in description.Split('\n'))
            {
                var line = raw.Trim();
                // Trimming allows indented verbatim strings; blank lines and lines starting with
                // '#' are skipped.
                if (line.Length == 0 || line.StartsWith("#")) continue;
                // Tokens are split on spaces, so no value can contain one.
                var parts = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                var go = Make(parts[0], made);
                // The returned object is the one named on the first line, whether it was made or
                // already existed.
                first = first ?? go;
                foreach (var p in parts.Skip(1))
                {
                    if (p == "-") inactive.Add(go);
                    else if (p.StartsWith("@"))
                    {
                        var v = p.Substring(1).Split(',').Select(float.Parse).ToArray();
                        go.transform.localPosition = new Vector3(v[0], v[1], v.Length > 2 ? v[2] : 0);
                    }
                    else if (p.Contains('=')) fields.Add((go, p.Substring(0, p.IndexOf('=')), p.Substring(p.IndexOf('=') + 1)));
                    else go.AddComponent(FindType(p, ns));
                }
            }
            // Explicit fields are set before auto-wiring, which only fills fields still empty, so
            // explicit values win.
            foreach (var (go, field, value) in fields) SetField(go, field, value);
            foreach (var go in made) AutoWire(go);
            // Objects marked '-' are deactivated before anything is moved or activated, so they
            // never wake.
            foreach (var go in made) if (inactive.Contains(go)) go.SetActive(false);
            // Staged objects join their active parent only now, waking with their fields already
            // set; local positions are kept.
            foreach (var (child, parent) in staged) child.transform.SetParent(parent, false);
            // Roots made here were created inactive; activating them wakes each whole tree at
            // once.
            foreach (var go in made.Where(g => g.transform.parent == null && !inactive.Contains(g))) go.SetActive(true);
            UnityEngine.Object.DestroyImmediate(holder);
            building = null;
            return first;
        }

        Dictionary<string, GameObject> building;
        List<(GameObject, Transform)> staged;
        GameObject holder;

        /// <summary>
        /// Walks the path one name at a time, reusing objects from this build, existing roots or
        /// existing children, and creating the rest. A path given twice returns the same object, so
        /// a later line can add to it.
        /// </summary>
        GameObject Make(string path, List<GameObject> made)
        {
            Transform parent = null;
            string prefix = "";
            foreach (var name in path.Trim('/').Split('/'))
            {
                prefix += "/" + name;
                var t = building.TryGetValue(prefix, out var known) ? known.transform
                    : parent == null ? Roots().FirstOrDefault(r => r.name == name)?.transform : parent.Find(name);
                if (t == null)
                {
                    var go = new GameObject(name);
                    if (parent == null) go.SetActive(false);
                    else if (made.Contains(parent.gameObject) || !parent.gameObject.activeInHierarchy) go.transform.SetParent(parent, false);
                    else { go.transform.SetParent(holder.transform, false); staged.Add((go, parent)); }
                    made.Add(go);
                    t = go.transform;
                }
                // Keys carry a leading '/', e.g. "/Canvas/ShopCanvas/Next", matching absolute
                // field values.
                building[prefix] = t.gameObject;
                parent = t;
            }
            return parent.gameObject;
        }

        protected static IEnumerable<GameObject> Roots() =>
            typeof(Engine).GetField("roots", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null) is List<GameObject> l ? l.ToList() : new List<GameObject>();

        /// <summary>
        /// The game assembly is searched before Unity's, and within each the namespace-qualified
        /// name, then the full name, then the first Component with that simple name.
        /// </summary>
        static Type FindType(string name, string ns)
        {
            foreach (var asm in new[] { game, typeof(GameObject).Assembly })
            {
                var t = (ns != null ? asm.GetType(ns + "." + name) : null) ?? asm.GetType(name)
                    ?? asm.GetTypes().FirstOrDefault(x => x.Name == name && typeof(Component).IsAssignableFrom(x));
                if (t != null) return t;
            }
            throw new ArgumentException("no component type " + name);
        }

        /// <summary>
        /// The first component declaring the field gets it; private fields declared on a base class
        /// are not found.
        /// </summary>
        void SetField(GameObject go, string field, string value)
        {
            foreach (var c in go.GetComponents<Component>())
            {
                var f = c.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (f == null) continue;
                f.SetValue(c, Value(go, f.FieldType, value));
                return;
            }
            throw new ArgumentException("no field " + field + " on " + go.name);
        }

        object Value(GameObject from, Type type, string value)
        {
            // Array items are split on ',', which is why vectors use ':' between their parts.
            if (type.IsArray)
            {
                var items = value.Split(',');
                var a = Array.CreateInstance(type.GetElementType(), items.Length);
                for (int i = 0; i < items.Length; i++) a.SetValue(Value(from, type.GetElementType(), items[i]), i);
                return a;
            }
            if (type == typeof(string)) return value;
            if (type == typeof(Vector2) || type == typeof(Vector3))
            {
                // "2:3" gives (2,3) for a Vector2 and (2,3,0) for a Vector3.
                var v = value.Split(':').Select(x => float.Parse(x, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
                return type == typeof(Vector2) ? (object)new Vector2(v[0], v[1]) : new Vector3(v[0], v[1], v.Length > 2 ? v[2] : 0);
            }
            if (type.IsPrimitive) return Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
            // An absolute path looks first at this build's objects, since staged ones cannot be
            // reached from a root yet; a relative path searches from the object.
            var target = value.StartsWith("/") ? (building.TryGetValue(value, out var b) ? b.transform : Find(value)) : from.transform.Find(value);
            if (target == null) throw new ArgumentException("no object " + value + " from " + from.name);
            if (type == typeof(GameObject)) return target.gameObject;
            // A missing component yields null without an error.
            return type == typeof(Transform) ? target : (object)target.GetComponent(type);
        }

        /// <summary>
        /// Fills only public, still-empty Unity-object fields of the game's own components, from
        /// the nearest descendant whose name matches the field name, ignoring case.
        /// </summary>
        static void AutoWire(GameObject go)
        {
            foreach (var c in go.GetComponents<MonoBehaviour>().Where(c => c.GetType().Assembly == game))
                foreach (var f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
                {
                    if (!typeof(UnityEngine.Object).IsAssignableFrom(f.FieldType) || (f.GetValue(c) as UnityEngine.Object) != null) continue;
                    var t = Descendant(go.transform, f.Name);
                    if (t == null) continue;
                    if (f.FieldType == typeof(GameObject)) f.SetValue(c, t.gameObject);
                    else if (f.FieldType == typeof(Transform)) f.SetValue(c, t);
                    else if (typeof(Component).IsAssignableFrom(f.FieldType) && t.GetComponent(f.FieldType) is Component comp) f.SetValue(c, comp);
                }
        }

        static Transform Descendant(Transform t, string name)
        {
            // The search starts at the children, so the object itself never matches; breadth-first
            // order makes the shallowest match win.
            var queue = new Queue<Transform>(t.Cast<Transform>());
            while (queue.Count > 0)
            {
                var c = queue.Dequeue();
                if (string.Equals(c.name, name, StringComparison.OrdinalIgnoreCase)) return c;
                foreach (Transform g in c) queue.Enqueue(g);
            }
            return null;
        }

        /// <summary>An object by its full path from a root, active or not.</summary>
        protected static Transform Find(string path)
        {
            // "Module/Steps/Step5" splits into root "Module" and the rest "Steps/Step5"; an
            // unknown root gives null.
            var parts = path.Trim('/').Split('/', 2);
            var root = Roots().FirstOrDefault(r => r.name == parts[0]);
            return root == null ? null : parts.Length == 1 ? root.transform : root.transform.Find(parts[1]);
        }

        protected static T Get<T>(string path) => Find(path).GetComponent<T>();

        // ---- the player's part ----
        protected static void Run(float seconds) => Engine.Run(seconds);
        protected static void Tap(string path) => Engine.Tap(Find(path).position);
        protected static void Tap(Vector3 world) => Engine.Tap(world);
        protected static void Drag(string path, Vector3 to, int steps = 10) => Engine.Drag(Find(path).position, to, steps);
        protected static void Hold(string path, float seconds) => Engine.Hold(Find(path).position, seconds);
    
        // ---- the cake scenes ----

        /// <summary>
        /// A cake scene as the game's holds it: "Module" (the module component, modulePath) with its "Steps",
        /// the HUD (ModuleUI with its Next and Reset buttons wired, on Canvas/ShopCanvas with the menu button)
        /// and the ingredient menu (tagged "Menu", an inactive "Check" under each ingredient).
        /// The steps' objects are added under "Module/Steps/StepN" by a further Build.
        /// </summary>
        protected T BuildModule<T>(string modulePath = "") where T : ModuleBase
        {
            // Each ingredient gets "Menu/bg/<name>" with an inactive "Check" under it, which
            // Ticked reads.
            var ingredients = string.Join("\n", Enum.GetNames(typeof(MenuUI.Ingredient)).Select(n => "Menu/bg/" + n + "\nMenu/bg/" + n + "/Check -"));
            Build($@"
Module {typeof(T).FullName} modulePath={modulePath}
Module/Steps
Canvas/ShopCanvas
Canvas/ShopCanvas/MenuBtn RectTransform
Canvas/ShopCanvas/Next RectTransform Image Button @0,-300 raycastTarget=false
Canvas/ShopCanvas/Reset RectTransform Image Button @200,-300 -
HUD ModuleUI sceneName={typeof(T).Name} btnNext=/Canvas/ShopCanvas/Next btnReset=/Canvas/ShopCanvas/Reset menu=/Menu
Menu MenuUI
Menu/bg -
{ingredients}");
            // The description has no syntax for tags, so the menu is tagged afterwards.
            Find("Menu").gameObject.tag = "Menu";
            var ui = Get<ModuleUI>("HUD");
            // Build only sets fields, so button listeners are added through the engine the way
            // inspector listeners would be.
            Engine.Wire(ui.btnNext.GetComponent<UnityEngine.UI.Button>().onClick, (UnityEngine.Events.UnityAction)ui.OnNextButtonClick);
            Engine.Wire(ui.btnReset.GetComponent<UnityEngine.UI.Button>().onClick, (UnityEngine.Events.UnityAction)ui.OnResetButtonClick);
            return Get<T>("Module");
        }

        /// <summary>
        /// Exists only to reach the protected GoStep from a test.
        /// </summary>
        class Entry : StepBase
        {
            public Transform Go(string step, bool copy) => GoStep(step, copy);
        }

        /// <summary>Hands on to "StepN" the way a step does: a sibling calls GoStep(n) (a copy with GoStep(n, true)).</summary>
        protected Transform EnterStep(string step, bool copy = false)
        {
            var entry = new GameObject("Entry");
            // Placed under Module/Steps so the target step is its sibling.
            entry.transform.SetParent(Find("Module/Steps"), false);
            return entry.AddComponent<Entry>().Go(step, copy);
        }

        /// <summary>The active step object named "StepN" or a copy of it.</summary>
        protected static Transform ActiveStep(string step) =>
            Find("Module/Steps").Cast<Transform>().LastOrDefault(t => t.gameObject.activeSelf && (t.name == "Step" + step || t.name == "Step" + step + "(Clone)"));

        /// <summary>Waits for the HUD's Next button to come in, then taps it.</summary>
        protected static void Next(float maxSeconds = 30)
        {
            var next = Find("Canvas/ShopCanvas/Next");
            // The scene builds Next with raycastTarget off, so it counts as shown only once the
            // module turns that on while the button is active.
            Assert.True(Engine.RunUntil(() => next.gameObject.activeInHierarchy && next.GetComponent<UnityEngine.UI.Image>().raycastTarget, maxSeconds), "Next button never showed");
            Tap(next.position);
        }

        /// <summary>Opaque art with texels (pixels square at 16 a unit): what painters paint, erase and capture.</summary>
        protected static Sprite Solid(Color c, int pixels = 32)
        {
            var tex = new Texture2D(pixels, pixels);
            tex.SetPixels(Enumerable.Repeat(c, pixels * pixels).ToArray());
            // At 16 pixels a unit, the default 32 pixels make a 2 by 2 unit square, pivoted at its
            // centre.
            return Sprite.Create(tex, new Rect(0, 0, pixels, pixels), new Vector2(0.5f, 0.5f), 16);
        }

        /// <summary>
        /// Compares the distance between the points, not each axis separately.
        /// </summary>
        protected static void Near(Vector3 expected, Vector3 actual, float tolerance = 0.01f) =>
            Assert.True((expected - actual).magnitude <= tolerance, $"expected {expected}, was {actual}");

        /// <summary>The HUD's Next button has come in (Next() waits for the same).</summary>
        protected static bool NextShown() => Get<UnityEngine.UI.Image>("Canvas/ShopCanvas/Next").raycastTarget;

        /// <summary>A sound ("Sounds/Pouring sauce") is playing under the AudioManager.</summary>
        protected static bool Playing(string sound) => AudioManager.Instance.GetComponentsInChildren<AudioSource>().Any(a => a.name == sound && a.isPlaying);

        protected static bool Ticked(MenuUI.Ingredient id) => Find("Menu/bg/" + id + "/Check").gameObject.activeSelf;
    }
}
