// Stand-in for Unity's host facts and services: Screen, Application, SystemInfo, PlayerPrefs
// (a file in the data folder), Time, Input, Debug, Resources (the Resources/ folder),
// WaitForSeconds and WWW (a real HTTP GET).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json;

namespace UnityEngine
{
    public enum RuntimePlatform { Android, IPhonePlayer }
    public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }
    public enum SystemLanguage { English, Chinese, Russian }
    public enum TextAnchor { LowerCenter }
    public enum KeyCode { Escape }

    public static class Screen
    {
        /// <summary>
        /// The size can be set here so options can choose it; in Unity, Screen.width and height are
        /// read-only and report the real display.
        /// </summary>
        public static int width { get; set; } = 480;
        public static int height { get; set; } = 800;
        public static float dpi { get; set; }
    }

    public static class Application
    {
        /// <summary>
        /// Both are settable here, whereas Unity reports platform and reachability from the device
        /// and lets neither be set.
        /// </summary>
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static string persistentDataPath { get; set; } = "data";
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;

        /// <summary>
        /// This only logs the address; Unity opens it in the browser.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }

        public static void Quit()
        {
            // This only logs and raises a flag for the loop, while Unity's Quit closes the
            // application.
            Debug.Log("Application.Quit");
            PlayerLoop.QuitRequested = true;
        }
    }

    public static class SystemInfo
    {
        public static int systemMemorySize { get; } = 2048;
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        /// <summary>The player's clock: each frame lasts a 30th of a second.</summary>
        public static float realtimeSinceStartup { get { return time; } }
    }

    public static class Input
    {
        internal static bool down, held, up, escape;
        public static Vector3 mousePosition { get; internal set; }
        /// <summary>
        /// Only mouse button 0 and the Escape key are ever reported here.
        /// </summary>
        public static bool GetMouseButtonDown(int button) { return button == 0 && down; }
        public static bool GetMouseButton(int button) { return button == 0 && held; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && up; }
        public static bool GetKeyDown(KeyCode key) { return key == KeyCode.Escape && escape; }
    }

    /// <summary>Kept in the file "playerprefs.json" of the data folder, written on each change.</summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, string> prefs;
        private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }

        internal static void Load()
        {
            prefs = File.Exists(FilePath)
                ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath))
                : new Dictionary<string, string>();
        }

        private static void Set(string key, string value)
        {
            prefs[key] = value;
            File.WriteAllText(FilePath, JsonSerializer.Serialize(prefs));
        }

        private static string Get(string key, string kind)
        {
            return prefs.TryGetValue(key, out string v) && v.StartsWith(kind) ? v.Substring(2) : null;
        }

        public static void SetInt(string key, int value) { Set(key, "i:" + value); }
        public static void SetFloat(string key, float value) { Set(key, "f:" + value.ToString("R", System.Globalization.CultureInfo.InvariantCulture)); }
        public static void SetString(string key, string value) { Set(key, "s:" + value); }
        public static int GetInt(string key) { return int.TryParse(Get(key, "i:"), out int v) ? v : 0; }
        public static float GetFloat(string key) { return float.TryParse(Get(key, "f:"), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float v) ? v : 0f; }
        public static string GetString(string key) { return Get(key, "s:") ?? ""; }

        public static void DeleteAll()
        {
            prefs.Clear();
            File.Delete(FilePath);
        }
    }

    /// <summary>
    /// Reads the Resources/ folder beside the program: a PNG gives a Texture2D and then a Sprite of
    /// the same name, a .bytes file a TextAsset; a folder path loads every file in it.
    /// </summary>
    public static class Resources
    {
        private static readonly string Root = Path.Combine(AppContext.BaseDirectory, "Resources");

        public static Object Load(string path)
        {
            return LoadAll(path).FirstOrDefault(o => !(o is Sprite));
        }

        public static Object[] LoadAll(string path)
        {
            string full = Path.Combine(Root, path.TrimEnd('/'));
            IEnumerable<string> files = Directory.Exists(full)
                ? Directory.GetFiles(full).OrderBy(f => f, StringComparer.Ordinal)
                : new[] { full + ".png", full + ".bytes" }.Where(File.Exists);
            List<Object> assets = new List<Object>();
            foreach (string file in files)
            {
                string name = Path.GetFileNameWithoutExtension(file);
                if (file.EndsWith(".png"))
                {
                    Texture2D texture = new Texture2D(1, 1, TextureFormat.RGBA32, false) { name = name };
                    texture.LoadImage(File.ReadAllBytes(file));
                    assets.Add(texture);
                    Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                    sprite.name = name;
                    assets.Add(sprite);
                }
                else if (file.EndsWith(".bytes"))
                {
                    assets.Add(new TextAsset { name = name, bytes = File.ReadAllBytes(file) });
                }
            }
            return assets.ToArray();
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            return LoadAll(path).OfType<T>().ToArray();
        }

        /// <summary>
        /// This does nothing here; Unity frees unreferenced assets and returns an AsyncOperation.
        /// </summary>
        public static void UnloadUnusedAssets() { }

        public static Object GetBuiltinResource(Type type, string path)
        {
            // This always returns a Font named by the path, whatever type is asked for; Unity
            // returns the built-in asset of that type.
            return new Font { name = path };
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>
    /// A real HTTP GET, done when it is made. WWW_BASE_URL, where set, replaces the scheme and host
    /// of the address. Without a connection it fails at once.
    /// </summary>
    public class WWW
    {
        private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        public string text { get; private set; } = "";
        public string error { get; private set; }

        public WWW(string url)
        {
            string baseUrl = Environment.GetEnvironmentVariable("WWW_BASE_URL");
            if (!string.IsNullOrEmpty(baseUrl)) url = new Uri(new Uri(baseUrl), new Uri(url).PathAndQuery).ToString();
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                error = "no connection";
                return;
            }
            try
            {
                // The request blocks until the reply or the ten-second timeout, while Unity's WWW
                // downloads in the background.
                HttpResponseMessage response = client.GetAsync(url).GetAwaiter().GetResult();
                if (response.IsSuccessStatusCode) text = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                else error = ((int)response.StatusCode).ToString();
            }
            catch (Exception e)
            {
                error = e.Message;
            }
        }
    }
}
