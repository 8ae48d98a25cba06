// Stand-in for Unity's static services and small components: Application, Screen, Debug, SystemInfo,
// Cursor, LayerMask, Resources, PlayerPrefs, JsonUtility, WWW, textures and sprites, renderers,
// particles, cameras and canvases. Art is a blank placeholder; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXPlayer, WindowsPlayer, LinuxPlayer, IPhonePlayer, Android, WindowsEditor, LinuxEditor }

    public enum SystemLanguage { English, French, German, Portuguese, Spanish, Italian, Dutch, Polish, Czech, Russian, Japanese, Unknown }

    public enum KeyCode
    {
        None, Escape, Return, Space, LeftAlt, LeftControl, F1, F2, F3, F4, F5,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z
    }

    public static class Application
    {
        public static bool isEditor => false;
        public static bool isPlaying => true;
        /// <summary>
        /// Fixed to LinuxPlayer whatever the host is, while Unity reports the platform it runs on.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static string productName = "Game";
        public static string identifier = "com.example.game";
        public static int targetFrameRate;
        public static bool runInBackground;

        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");

        /// <summary>Follows the same setting as the game's save folder (XDG_CONFIG_HOME on Linux).</summary>
        public static string persistentDataPath =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.DoNotVerify), "unity3d", productName);

        public static SystemLanguage systemLanguage
        {
            get
            {
                string english = CultureInfo.GetCultureInfo(CultureInfo.CurrentUICulture.TwoLetterISOLanguageName).EnglishName;
                return Enum.TryParse(english, out SystemLanguage language) ? language : SystemLanguage.Unknown;
            }
        }

        public static void Quit() => Engine.quitRequested = true;

        /// <summary>
        /// Only logs the URL, where Unity opens it.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("OpenURL: " + url);
    }

    public struct Resolution
    {
        public int width, height;
        public override string ToString() => width + " x " + height;
    }

    public static class Screen
    {
        /// <summary>
        /// A fixed list of two sizes, where Unity lists the display's modes.
        /// </summary>
        public static Resolution[] resolutions = { new Resolution { width = 1280, height = 720 }, new Resolution { width = 1920, height = 1080 } };
        public static Resolution currentResolution = resolutions[1];
        public static bool fullScreen = true;

        /// <summary>
        /// Only records the values; Unity resizes the window.
        /// </summary>
        public static void SetResolution(int width, int height, bool full)
        {
            currentResolution = new Resolution { width = width, height = height };
            fullScreen = full;
        }
    }

    public static class Debug
    {
        public static bool isDebugBuild => false;
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }

    public static class SystemInfo
    {
        public static string operatingSystem = System.Runtime.InteropServices.RuntimeInformation.OSDescription;
    }

    public static class Cursor
    {
        public static bool visible = true;
    }

    public struct LayerMask
    {
        public int value;
        private static readonly string[] layers = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Board", "UIGlobal" };
        public static int NameToLayer(string name) => Array.IndexOf(layers, name);
    }

    public static class Resources
    {
        /// <summary>The prefabs the host can build, by Resources path.</summary>
        public static readonly Dictionary<string, Func<GameObject>> prefabs = new Dictionary<string, Func<GameObject>>();

        public static GameObject Load(string path)
        {
            if (!prefabs.TryGetValue(path, out var builder)) return null;
            var prefab = new GameObject(path) { builder = builder };
            Engine.roots.Remove(prefab);
            return prefab;
        }

        public static T Load<T>(string path) where T : Object
        {
            // Any Sprite path gives a new blank sprite, even a path with no asset, where Unity
            // returns null.
            if (typeof(T) == typeof(Sprite)) return (T)(Object)new Sprite { name = Path.GetFileName(path) };
            return Load(path) as T;
        }

        /// <summary>
        /// Finished at once, while Unity's operation completes over later frames.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation { isDone = true, progress = 1 };
    }

    public static class PlayerPrefs
    {
        private static string File => Path.Combine(Application.persistentDataPath, "prefs.json");

        private static Dictionary<string, string> Read() =>
            System.IO.File.Exists(File) ? JsonConvert.DeserializeObject<Dictionary<string, string>>(System.IO.File.ReadAllText(File)) : new Dictionary<string, string>();

        /// <summary>
        /// Each set reads and rewrites the JSON file at once, while Unity keeps changes in memory
        /// until Save or quit.
        /// </summary>
        private static void Set(string key, string value)
        {
            var all = Read();
            all[key] = value;
            Directory.CreateDirectory(Path.GetDirectoryName(File));
            System.IO.File.WriteAllText(File, JsonConvert.SerializeObject(all));
        }

        public static void SetInt(string key, int value) => Set(key, value.ToString(CultureInfo.InvariantCulture));
        public static void SetString(string key, string value) => Set(key, value);
        public static int GetInt(string key, int defaultValue = 0) => Read().TryGetValue(key, out var v) ? int.Parse(v, CultureInfo.InvariantCulture) : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Read().TryGetValue(key, out var v) ? v : defaultValue;
    }

    public static class JsonUtility
    {
        public static void FromJsonOverwrite(string json, object objectToOverwrite) =>
            JsonConvert.PopulateObject(json, objectToOverwrite, new JsonSerializerSettings { ObjectCreationHandling = ObjectCreationHandling.Replace });
    }

    /// <summary>Fetches http(s) through HttpClient and file:// from disk; done once constructed.</summary>
    public class WWW : IDisposable
    {
        private static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(20) };
        public readonly byte[] bytes = new byte[0];
        public readonly string error;

        public WWW(string url)
        {
            try
            {
                // Blocks until the file or download has been read, unlike Unity's WWW, which loads
                // over later frames.
                bytes = url.StartsWith("file:")
                    ? System.IO.File.ReadAllBytes("/" + url.Substring(5).TrimStart('/'))
                    : http.GetByteArrayAsync(url).GetAwaiter().GetResult();
            }
            catch (Exception e)
            {
                error = e.Message;
                Debug.Log("WWW error " + url + ": " + e.Message);
            }
        }

        public bool isDone => true;
        public string text => Encoding.UTF8.GetString(bytes);

        public Texture2D texture
        {
            get
            {
                var texture = new Texture2D(8, 8);
                texture.LoadImage(bytes);
                return texture;
            }
        }

        public void Dispose() { }
    }

    public class Texture : Object
    {
        public int width, height;
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }

        /// <summary>Reads a PNG's size from its header; false when the bytes are not a PNG.</summary>
        public bool LoadImage(byte[] data)
        {
            byte[] signature = { 137, 80, 78, 71, 13, 10, 26, 10 };
            // Only the width and height from the PNG header are kept, and JPG data gives false,
            // while Unity decodes PNG and JPG pixels.
            if (data.Length < 24 || !data.Take(8).SequenceEqual(signature)) return false;
            width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
            height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
            return true;
        }
    }

    /// <summary>A blank placeholder sprite unless made from a texture.</summary>
    public class Sprite : Object
    {
        public Texture2D texture;
        public Rect rect;

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, rect = rect, name = "texture" };
    }

    public class Material
    {
        public readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        public void SetColor(string name, Color color) => colors[name] = color;
    }

    public class Renderer : Component
    {
        public Material material = new Material();
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class LineRenderer : Renderer
    {
        private readonly Vector3[] positions = new Vector3[2];
        public void SetPosition(int index, Vector3 position) => positions[index] = position;
        public Vector3 GetPosition(int index) => positions[index];
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public class Camera : Behaviour { }

    public class Canvas : Behaviour { }

    public class CanvasGroup : Component
    {
        public float alpha = 1;
        public bool interactable = true;
    }
}
