// Stand-in for the Unity engine API: Application, Debug, Screen, SystemInfo and their enums.
using System;

namespace UnityEngine
{
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, LinuxPlayer = 13, LinuxEditor = 16 }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
        Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean,
        Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian,
        Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        /// <summary>Set by the host (EngineHost.SetPaths).</summary>
        public static string dataPath { get; internal set; } = "";
        public static string persistentDataPath { get; internal set; } = "";
        public static string absoluteURL { get { return ""; } }
        public static string bundleIdentifier { get { return "com.DefaultCompany.Refugees"; } }
        public static string companyName { get { return "DefaultCompany"; } }
        public static string productName { get { return "Refugees"; } }
        public static string unityVersion { get { return "stand-in"; } }
        public static bool isPlaying { get { return true; } }
        /// <summary>
        /// Always LinuxPlayer whatever machine runs it, unlike Unity, which reports the platform
        /// actually running.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        /// <summary>Settable by the host; English unless set.</summary>
        public static SystemLanguage systemLanguage { get; internal set; } = SystemLanguage.English;

        internal static bool s_QuitRequested;

        /// <summary>The host ends the run after the current frame (OnApplicationQuit is sent then).</summary>
        public static void Quit() { s_QuitRequested = true; }

        /// <summary>No browser here: the address is reported in the log.</summary>
        public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            LogCallback cb = logMessageReceived;
            if (cb == null) return;
            try { cb(condition, stackTrace, type); }
            catch (Exception e) { Console.WriteLine("Exception in logMessageReceived: " + e); }
        }
    }

    /// <summary>Messages go to standard output (warnings and errors with a prefix) and to Application.logMessageReceived.</summary>
    public static class Debug
    {
        [ThreadStatic] static bool t_InLog;

        static void Write(LogType type, string message, string stackTrace)
        {
            string prefix = type == LogType.Log ? "" : type == LogType.Warning ? "Warning: " : type == LogType.Exception ? "Exception: " : "Error: ";
            Console.WriteLine(prefix + message);
            if (t_InLog) return;   // a handler that logs again does not recurse
            t_InLog = true;
            try { Application.RaiseLog(message, stackTrace ?? "", type); }
            finally { t_InLog = false; }
        }

        static string Str(object message) { return message == null ? "Null" : message.ToString(); }

        public static void Log(object message) { Write(LogType.Log, Str(message), ""); }
        /// <summary>
        /// context is dropped here; in the Unity editor it marks the object the message belongs to.
        /// </summary>
        public static void Log(object message, Object context) { Log(message); }
        public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
        public static void LogWarning(object message) { Write(LogType.Warning, Str(message), ""); }
        public static void LogWarningFormat(string format, params object[] args) { LogWarning(string.Format(format, args)); }
        public static void LogError(object message) { Write(LogType.Error, Str(message), ""); }
        public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }
        /// <summary>Printed with its stack trace, as the engine's log does.</summary>
        public static void LogException(Exception exception) { Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace); Console.WriteLine(exception.StackTrace); }
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
        public override string ToString() { return width + " x " + height + " @ " + refreshRate + "Hz"; }
    }

    /// <summary>A 1920x1080 screen unless the game sets another resolution.</summary>
    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static bool fullScreen { get; set; } = true;

        public static Resolution currentResolution { get { return new Resolution { width = width, height = height, refreshRate = 60 }; } }

        public static Resolution[] resolutions
        {
            get
            {
                // A fixed list of four modes at 60 Hz, unlike Unity, which lists the modes the
                // monitor supports.
                int[,] sizes = { { 1280, 720 }, { 1366, 768 }, { 1600, 900 }, { 1920, 1080 } };
                var r = new Resolution[sizes.GetLength(0)];
                for (int i = 0; i < r.Length; i++) r[i] = new Resolution { width = sizes[i, 0], height = sizes[i, 1], refreshRate = 60 };
                return r;
            }
        }

        public static void SetResolution(int width, int height, bool fullscreen) { SetResolution(width, height, fullscreen, 0); }

        /// <summary>
        /// The size applies at once and preferredRefreshRate is ignored; Unity switches only once
        /// the current frame ends.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }
    }

    public static class SystemInfo
    {
        public static string graphicsDeviceName { get { return "Null Device"; } }
        public static Rendering.GraphicsDeviceType graphicsDeviceType { get { return Rendering.GraphicsDeviceType.Null; } }
        /// <summary>
        /// Gives the logical processor count, unlike Unity, which gives the processor's model name.
        /// </summary>
        public static string processorType { get { return Environment.ProcessorCount + " CPU"; } }
        /// <summary>
        /// Memory the .NET garbage collector may use, in megabytes, which can be less than the
        /// machine's RAM that Unity reports here.
        /// </summary>
        public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); } }
    }
}

namespace UnityEngine.Rendering
{
    public enum GraphicsDeviceType { OpenGL2 = 0, Direct3D9 = 1, Direct3D11 = 2, Null = 4, OpenGLCore = 17, Vulkan = 21 }
}
