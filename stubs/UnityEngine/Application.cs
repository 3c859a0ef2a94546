// Stand-in for UnityEngine.Application, Debug, LogType and Time (Unity is not here): scene loading
// through Engine's registered builders, the data folder named by CARAVAN_DATA, OpenURL and Quit
// reported on the console, and log messages printed and raised on logMessageReceived.
using System;
using System.IO;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }
    public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor = 7, IPhonePlayer, Android = 11, LinuxPlayer = 13 }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        static bool raising;

        internal static void ClearHandlers() => logMessageReceived = null;
        internal static void Raise(string condition, string stackTrace, LogType type)
        {
            var h = logMessageReceived;
            if (h == null || raising) return;
            raising = true;
            try { h(condition, stackTrace, type); }
            catch (Exception e) { Console.WriteLine("Exception in a log handler: " + e); }
            finally { raising = false; }
        }

        public static void LoadLevel(int index) => Engine.pendingLevel = index;
        public static int loadedLevel => Engine.loadedLevel;
        public static string loadedLevelName => Engine.loadedLevelName;

        /// <summary>
        /// Unlike Unity, which uses a fixed folder for each platform, this stub takes the folder
        /// from the CARAVAN_DATA environment variable and creates it on each read.
        /// </summary>
        public static string persistentDataPath => SettingFolder("CARAVAN_DATA", "data");

        // The folder that a setting names (default: ~/.caravan/<fallback>), made on demand.
        internal static string SettingFolder(string variable, string fallback)
        {
            string dir = Environment.GetEnvironmentVariable(variable);
            if (string.IsNullOrEmpty(dir))
                dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".caravan", fallback);
            Directory.CreateDirectory(dir);
            return dir;
        }

        public static void OpenURL(string url) => Debug.Log("Application.OpenURL: " + url);
        public static void Quit()
        {
            Debug.Log("Application.Quit");
            Engine.quit = true;
        }

        /// <summary>
        /// This is a fixed value in this stub, while Unity returns the version set in the player
        /// settings.
        /// </summary>
        public static string version => "1.0";
        public static string unityVersion => "5.2.0f3";
        /// <summary>
        /// Both platform and systemLanguage are fixed here, unlike Unity, which reports the device
        /// the game runs on.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static SystemLanguage systemLanguage => SystemLanguage.English;
    }

    public static class Debug
    {
        static void Write(object message, LogType type)
        {
            string text = message == null ? "Null" : message.ToString();
            Console.WriteLine(type == LogType.Log ? text : type + ": " + text);
            Application.Raise(text, new System.Diagnostics.StackTrace(2, false).ToString(), type);
        }
        public static void Log(object message) => Write(message, LogType.Log);
        public static void LogWarning(object message) => Write(message, LogType.Warning);
        public static void LogError(object message) => Write(message, LogType.Error);
        public static void LogException(Exception e)
        {
            string condition = e.GetType().Name + ": " + e.Message;
            Console.WriteLine("Exception: " + condition + Environment.NewLine + e.StackTrace);
            Application.Raise(condition, e.StackTrace ?? "", LogType.Exception);
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; } = 1f / 30f;
        public static int frameCount { get; internal set; }
    }
}
