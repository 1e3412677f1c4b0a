// Stand-in for UnityEngine's Application, Screen, Resources, TextAsset, PlayerPrefs and SceneManagement (Unity is not
// available here): the host sets the platform values; Resources loads text from the Resources folder shipped beside
// the build; loading a scene clears every object not kept with DontDestroyOnLoad, at the end of the frame.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

    public enum SystemLanguage { English = 10, French = 14, German = 15, Italian = 21, Japanese = 22, Spanish = 34, Unknown = 42 }

    public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation, Landscape = 3 }

    public static class Application
    {
        /// <summary>
        /// The host can set persistentDataPath, platform and systemLanguage here, while all three
        /// are read-only in Unity.
        /// </summary>
        public static string persistentDataPath { get; set; } = Path.Combine(Path.GetTempPath(), "unity-standin-data");
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        public static string productName { get; set; } = "Game";
        public static string bundleIdentifier { get; set; } = "com.example.game";
        public static bool isPlaying { get { return true; } }
        public static int targetFrameRate { get; set; } = -1;
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
        public override string ToString() { return width + " x " + height + " @ " + refreshRate + "Hz"; }
    }

    public static class Screen
    {
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
        public static float dpi { get; set; } = 320f;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
        public static bool fullScreen { get; set; } = true;
        public static Resolution currentResolution { get { return new Resolution { width = width, height = height, refreshRate = 60 }; } }
        public static void SetResolution(int w, int h, bool fullscreen)
        {
            width = w;
            height = h;
            fullScreen = fullscreen;
        }
    }

    public class TextAsset : Object
    {
        readonly string m_text;
        public TextAsset() : this("") { }
        public TextAsset(string text) { m_text = text; }
        public string text { get { return m_text; } }
        public byte[] bytes { get { return System.Text.Encoding.UTF8.GetBytes(m_text); } }
    }

    public static class Resources
    {
        public static string Root { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");

        /// <summary>
        /// Only text files with these extensions under Root are found, and each is read as text
        /// into a TextAsset; Unity loads any asset type and keeps a .bytes asset's raw bytes rather
        /// than a UTF-8 re-encoding of text.
        /// </summary>
        public static Object Load(string path)
        {
            foreach (string ext in new[] { ".json", ".txt", ".bytes", ".xml", ".csv" })
            {
                string file = Path.Combine(Root, path + ext);
                if (File.Exists(file)) return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
            }
            return null;
        }
        public static T Load<T>(string path) where T : Object { return Load(path) as T; }
    }

    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> s_values = new Dictionary<string, object>();

        /// <summary>
        /// Values live only in memory for the process and never reach disk, unlike Unity, which
        /// keeps player prefs between runs.
        /// </summary>
        public static float GetFloat(string key, float defaultValue) { return s_values.TryGetValue(key, out object v) && v is float f ? f : defaultValue; }
        public static void SetFloat(string key, float value) { s_values[key] = value; }
        internal static void Reset() { s_values.Clear(); }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        static Scene s_active = new Scene { name = "Boot", buildIndex = 0 };
        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() { return s_active; }
        public static void LoadScene(int sceneBuildIndex) { LoadScene("Scene" + sceneBuildIndex); }
        public static void LoadScene(string sceneName)
        {
            Scene scene = new Scene { name = sceneName, buildIndex = -1 };
            EngineHost.s_endOfFrame += () =>
            {
                foreach (GameObject go in GameObject.s_all.ToArray())
                    if (go.transform.parent == null && !go.m_dontDestroyOnLoad) go.DestroyNow();
                s_active = scene;
                Time.timeSinceLevelLoad = 0f;
                sceneLoaded?.Invoke(scene, LoadSceneMode.Single);
            };
        }
    }
}
