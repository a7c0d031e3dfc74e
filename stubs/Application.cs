// Stand-in for Unity's application, screen, preferences, time and scene services: called members
// only. Preferences are kept in memory; the screen is a list of display modes and a current mode.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }

    public static class Application
    {
        /// <summary>
        /// The version is fixed at "1.0" here; Unity reports the version set in the player
        /// settings.
        /// </summary>
        public static string version => "1.0";
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
        public static event Action quitting;

        public static void Quit()
        {
            quitting?.Invoke();
        }
    }

    public enum RuntimePlatform { LinuxPlayer, WindowsPlayer, OSXPlayer, Android, IPhonePlayer }

    public enum DeviceType { Handheld, Desktop }

    public static class SystemInfo
    {
        public static DeviceType deviceType =>
            Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer
                ? DeviceType.Handheld
                : DeviceType.Desktop;
    }

    public enum FullScreenMode { ExclusiveFullScreen, FullScreenWindow, MaximizedWindow, Windowed }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }

        public override string ToString()
        {
            return width + " x " + height + " @ " + refreshRate + "Hz";
        }
    }

    public static class Screen
    {
        static Screen()
        {
            Reset();
        }

        /// <summary>The display's modes.</summary>
        public static Resolution[] resolutions { get; private set; }
        /// <summary>
        /// This stays the last mode set here, even when windowed; Unity gives the desktop's
        /// resolution in window mode.
        /// </summary>
        public static Resolution currentResolution { get; private set; }
        public static FullScreenMode fullScreenMode { get; set; }

        /// <summary>Full screen keeps a full-screen mode, or takes a borderless window; else windowed.</summary>
        public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate)
        {
            // The change takes effect at once here; Unity applies a resolution change only when
            // the current frame ends.
            currentResolution = new Resolution { width = width, height = height, refreshRate = preferredRefreshRate };
            if (!fullscreen)
            {
                fullScreenMode = FullScreenMode.Windowed;
            }
            else if (fullScreenMode == FullScreenMode.Windowed)
            {
                fullScreenMode = FullScreenMode.FullScreenWindow;
            }
        }

        internal static void Reset()
        {
            resolutions = new[] { Mode(640, 360), Mode(1024, 768), Mode(1280, 720), Mode(1280, 1024), Mode(1920, 1080) };
            currentResolution = resolutions[resolutions.Length - 1];
            fullScreenMode = FullScreenMode.FullScreenWindow;
        }

        static Resolution Mode(int width, int height)
        {
            return new Resolution { width = width, height = height, refreshRate = 60 };
        }
    }

    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static bool HasKey(string key) => values.ContainsKey(key);
        public static void SetInt(string key, int value) => values[key] = value;
        public static int GetInt(string key) => Get(key, 0);
        public static void SetFloat(string key, float value) => values[key] = value;
        public static float GetFloat(string key, float defaultValue = 0f) => Get(key, defaultValue);
        public static void SetString(string key, string value) => values[key] = value;
        public static string GetString(string key) => Get(key, "");
        public static void DeleteAll() => values.Clear();

        static T Get<T>(string key, T missing)
        {
            return values.TryGetValue(key, out var value) && value is T found ? found : missing;
        }
    }

    public static class Time
    {
        public static float deltaTime => Engine.deltaTime;
        public static float time => Engine.time;
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    /// <summary>A load takes effect at the next frame.</summary>
    public static class SceneManager
    {
        public static void LoadScene(string sceneName)
        {
            Engine.LoadScene(sceneName);
        }

        public static Scene GetActiveScene()
        {
            return new Scene { name = Engine.sceneName };
        }
    }
}
