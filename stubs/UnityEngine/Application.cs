// Stand-in for Unity's application services: Application (paths, platform, network reachability, log event), Debug (console
// and log event), Time, Screen, SystemInfo and TouchScreenKeyboard as this desktop host has them.
using System;
using System.Diagnostics;
using System.IO;
using System.Net.NetworkInformation;
using UnityStub;

namespace UnityEngine
{
    /// <summary>The running application.</summary>
    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        /// <summary>Raised on the main thread for every message logged through Debug.</summary>
        public static event LogCallback logMessageReceived;

        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;

        /// <summary>Reachable when a network interface other than loopback is up.</summary>
        public static NetworkReachability internetReachability =>
            NetworkInterface.GetIsNetworkAvailable() ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;

        /// <summary>The folder named by TELTALIA_DATA_PATH, else ~/.teltalia; it is created if missing.</summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("TELTALIA_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                {
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".teltalia");
                }
                return Directory.CreateDirectory(path).FullName.TrimEnd('/');
            }
        }

        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");

        public static string dataPath => AppContext.BaseDirectory.TrimEnd('/');

        /// <summary>No browser here: the address is logged.</summary>
        public static void OpenURL(string url)
        {
            Debug.Log("OpenURL: " + url);
        }

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            if (PlayerLoop.IsMainThread)
            {
                logMessageReceived?.Invoke(condition, stackTrace, type);
            }
            else
            {
                MainThread.Post(() => logMessageReceived?.Invoke(condition, stackTrace, type));
            }
        }
    }

    /// <summary>Writes messages to the console (standard error) and raises Application.logMessageReceived.</summary>
    public static class Debug
    {
        public static void Log(object message) => Write(message, LogType.Log);

        public static void LogWarning(object message) => Write(message, LogType.Warning);

        public static void LogError(object message) => Write(message, LogType.Error);

        public static void LogException(Exception exception)
        {
            string condition = exception.GetType().Name + ": " + exception.Message;
            Console.Error.WriteLine(condition + Environment.NewLine + exception.StackTrace);
            Application.RaiseLog(condition, exception.StackTrace ?? "", LogType.Exception);
        }

        private static void Write(object message, LogType type)
        {
            string condition = message?.ToString() ?? "Null";
            Console.Error.WriteLine(type == LogType.Log ? condition : type + ": " + condition);
            Application.RaiseLog(condition, new StackTrace(2, false).ToString(), type);
        }
    }

    /// <summary>Kind of a logged message.</summary>
    public enum LogType
    {
        Error,
        Warning,
        Log,
        Exception
    }

    /// <summary>How the device can reach the internet.</summary>
    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaLocalAreaNetwork
    }

    /// <summary>The platform the player runs on.</summary>
    public enum RuntimePlatform
    {
        OSXEditor,
        OSXPlayer,
        WindowsPlayer,
        WindowsEditor,
        IPhonePlayer,
        Android,
        LinuxPlayer,
        WSAPlayerX86,
        WSAPlayerX64
    }

    /// <summary>Frame time, set by the player loop.</summary>
    public static class Time
    {
        private static readonly Stopwatch _clock = Stopwatch.StartNew();

        /// <summary>Seconds that the last frame took.</summary>
        public static float deltaTime { get; internal set; }

        public static float realtimeSinceStartup => (float)_clock.Elapsed.TotalSeconds;
    }

    /// <summary>The display; the host may set its size through PlayerLoop.SetScreenSize.</summary>
    public static class Screen
    {
        public static int width { get; internal set; } = 1920;

        public static int height { get; internal set; } = 1080;

        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
    }

    /// <summary>Orientation of the display.</summary>
    public enum ScreenOrientation
    {
        Portrait,
        LandscapeLeft
    }

    /// <summary>What the device can do.</summary>
    public static class SystemInfo
    {
        /// <summary>Texture2D keeps every format as floats, so every format is supported.</summary>
        public static bool SupportsTextureFormat(TextureFormat format) => true;
    }

    /// <summary>The on-screen keyboard, which a desktop player does not have.</summary>
    public class TouchScreenKeyboard
    {
        public static bool isSupported => false;
    }
}
