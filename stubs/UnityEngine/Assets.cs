// Engine stand-in (not Unity): resources, scenes, saved preferences, the application, the log,
// and textures, sprites, materials, renderers and animators as plain state.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        /// <summary>What the host registered at the path; else blank placeholder art where one ships; else null.</summary>
        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        public static Object Load(string path, Type type)
        {
            if (!Engine.assets.TryGetValue(path, out var o)) return Placeholders.Get(path, type);
            if (type.IsInstanceOfType(o)) return o;
            if (o is GameObject go && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
            return null;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            string prefix = path.TrimEnd('/') + "/";
            return Engine.assets.Where(kv => kv.Key.StartsWith(prefix)).OrderBy(kv => kv.Key, StringComparer.Ordinal)
                .Select(kv => kv.Value as T).Where(t => t != null).ToArray();
        }

        /// <summary>
        /// Loads at once and is already done, unlike Unity, which loads over later frames.
        /// </summary>
        public static ResourceRequest LoadAsync(string path) => new ResourceRequest { asset = Load<Object>(path) };
        public static ResourceRequest LoadAsync<T>(string path) where T : Object => new ResourceRequest { asset = Load<T>(path) };
    }

    // the blank placeholder art that ships with the game: the paths listed in Resources/placeholders.txt
    // beside the program; a listed folder ("Sounds/") holds a blank clip for every sound in it
    internal static class Placeholders
    {
        static HashSet<string> paths;

        internal static Object Get(string path, Type type)
        {
            if (paths == null)
            {
                string file = Path.Combine(AppContext.BaseDirectory, "Resources", "placeholders.txt");
                paths = File.Exists(file) ? new HashSet<string>(File.ReadAllLines(file).Select(l => l.Trim()).Where(l => l.Length > 0 && !l.StartsWith("#"))) : new HashSet<string>();
            }
            string name = path.Substring(path.LastIndexOf('/') + 1);
            if (type == typeof(AudioClip))
                return paths.Contains(path) || paths.Contains(path.Substring(0, path.LastIndexOf('/') + 1)) ? new AudioClip(name, 44100, 1, 44100) : null;
            if (!paths.Contains(path)) return null;
            var tex = new Texture2D(4, 4) { name = name };
            if (type == typeof(Texture2D) || type == typeof(Texture)) return tex;
            if (type == typeof(Sprite) || type == typeof(Object)) return Sprite.Create(tex, new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
            return null;
        }
    }

    public class WWW : IDisposable
    {
        readonly byte[] bytes;
        public WWW(string url)
        {
            // as the Android player: jar:file://<package>!/<entry> reads <entry> inside the package, here the player's folder
            string path = url.StartsWith("file://") ? url.Substring(7) : url.StartsWith("jar:file://") ? url.Substring(11).Replace("!/", "/") : url;
            if (File.Exists(path)) bytes = File.ReadAllBytes(path);
            else error = "Couldn't open file " + path;
        }
        public string error { get; }
        public bool isDone => true;
        /// <summary>
        /// Any readable file gives a blank 4x4 texture here, unlike Unity, which decodes the
        /// downloaded image.
        /// </summary>
        public Texture2D texture => bytes == null ? null : new Texture2D(4, 4);
        public Texture2D textureNonReadable => texture;
        public void Dispose() { }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone => true;
    }

    public class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public static class PlayerPrefs
    {
        static readonly Dictionary<string, string> values = new Dictionary<string, string>();
        static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.txt");

        internal static void Load()
        {
            values.Clear();
            if (!File.Exists(FilePath)) return;
            foreach (var line in File.ReadAllLines(FilePath))
            {
                int tab = line.IndexOf('\t');
                if (tab > 0) values[line.Substring(0, tab)] = line.Substring(tab + 1).Replace("\\n", "\n");
            }
        }

        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllLines(FilePath, values.Select(kv => kv.Key + "\t" + kv.Value.Replace("\n", "\\n")));
        }

        public static int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out var v) && int.TryParse(v, out int i) ? i : defaultValue;
        public static string GetString(string key, string defaultValue = "") => values.TryGetValue(key, out var v) ? v : defaultValue;
        /// <summary>
        /// Writes the file on every set, unlike Unity, which writes on Save or on quitting.
        /// </summary>
        public static void SetInt(string key, int value) { values[key] = value.ToString(); Save(); }
        public static void SetString(string key, string value) { values[key] = value; Save(); }
    }

    public enum RuntimePlatform { OSXEditor, WindowsEditor, IPhonePlayer, Android, LinuxPlayer }
    public enum UserAuthorization { WebCam = 1, Microphone = 2 }

    public static class Application
    {
        internal static string persistentDataPath_ = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "CakeParty");
        public static string persistentDataPath => persistentDataPath_;
        public static string dataPath => AppContext.BaseDirectory.TrimEnd('/');
        public static bool isEditor => false;
        /// <summary>
        /// Fixed to Android here, unlike Unity, which reports the platform it runs on.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static void Quit() => Engine.quitRequested = true;
        public static void OpenURL(string url) => Engine.openedUrls.Add(url);
        // the device's permission dialog is answered yes
        public static AsyncOperation RequestUserAuthorization(UserAuthorization mode) => new AsyncOperation();
        public static bool HasUserAuthorization(UserAuthorization mode) => true;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
        public static void LogException(Exception e) => Console.WriteLine("Exception: " + e);
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
        public FilterMode filterMode;
        public TextureWrapMode wrapMode;
    }

    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureWrapMode { Repeat, Clamp }
    public enum SpriteMeshType { FullRect, Tight }

    public class Texture2D : Texture
    {
        Color[] pixels;

        public Texture2D(int width, int height)
        {
            this.width = width; this.height = height;
            pixels = new Color[width * height];
        }

        public Color GetPixel(int x, int y) => pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)];
        public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = c; }
        public Color[] GetPixels() => (Color[])pixels.Clone();
        public void SetPixels(Color[] colors) => Array.Copy(colors, pixels, Math.Min(colors.Length, pixels.Length));
        public void Apply() { }

        internal override Object CloneAsset()
        {
            var t = (Texture2D)base.CloneAsset();
            t.pixels = (Color[])pixels.Clone();
            return t;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public Rect textureRect => rect;
        public bool packed => false;
        public float pixelsPerUnit { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f, uint extrude = 0, SpriteMeshType meshType = SpriteMeshType.Tight)
            => new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit, name = texture.name };

        /// <summary>Size in world units.</summary>
        public Bounds bounds => new Bounds(new Vector3((rect.width / 2 - pivot.x) / pixelsPerUnit, (rect.height / 2 - pivot.y) / pixelsPerUnit), new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit));
    }

    public class Material : Object
    {
        readonly Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();
        public Material() { }
        public Material(Material source) { name = source.name; foreach (var kv in source.vectors) vectors[kv.Key] = kv.Value; }
        public void SetVector(string name, Vector4 value) => vectors[name] = value;
        public Vector4 GetVector(string name) => vectors.TryGetValue(name, out var v) ? v : default;
        internal override Object CloneAsset() => new Material(this);
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public int sortingOrder;
        public string sortingLayerName = "Default";
        Material[] materials_ = { new Material() };
        /// <summary>
        /// Gives the shared material itself, unlike Unity, which hands back a copy made for this
        /// renderer on first use.
        /// </summary>
        public Material material { get => materials_[0]; set => materials_[0] = value; }
        public Material[] materials { get => materials_; set => materials_ = value; }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class Animator : Behaviour
    {
        /// <summary>The triggers set, in order (the stand-in plays no animation).</summary>
        public readonly List<string> triggers = new List<string>();
        public void SetTrigger(string name) => triggers.Add(name);
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public static class SceneManager
    {
        internal static string active = "";
        /// <summary>Unloads the current scene's objects and builds the named one at the end of the frame.</summary>
        public static void LoadScene(string sceneName) => Engine.pendingScene = sceneName;
        public static Scene GetActiveScene() => new Scene { name = active };
    }
}
