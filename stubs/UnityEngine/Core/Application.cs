// Stand-in for the Unity engine: Application (paths, platform, URLs, quit, log events).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        public static event LogCallback logMessageReceivedThreaded;

        /// <summary>Every URL the game asked the OS to open, in order (there is no browser here).</summary>
        public static readonly List<string> OpenedUrls = new List<string>();

        public static string persistentDataPath
        {
            get
            {
                Directory.CreateDirectory(EngineHost.PersistentDataPath);
                return EngineHost.PersistentDataPath;
            }
        }

        public static string streamingAssetsPath
        {
            get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); }
        }

        public static RuntimePlatform platform
        {
            // Fixed to LinuxPlayer, unlike Unity, which reports the platform actually running.
            get { return RuntimePlatform.LinuxPlayer; }
        }

        public static string identifier
        {
            get { return "com.example.cafe"; }
        }

        public static string version
        {
            get { return "1.0"; }
        }

        public static SystemLanguage systemLanguage
        {
            get { return SystemLanguage.English; }
        }

        public static NetworkReachability internetReachability
        {
            // Fixed to the local network, unlike Unity, which reports the current connection.
            get { return NetworkReachability.ReachableViaLocalAreaNetwork; }
        }

        public static void OpenURL(string url)
        {
            OpenedUrls.Add(url);
            Debug.Log("OpenURL: " + url);
        }

        public static void Quit()
        {
            EngineHost.Quit();
        }

        /// <summary>As in Unity, the main-thread handlers run before the threaded ones.</summary>
        internal static void RaiseLog(string condition, string stackTrace, LogType type, bool mainThread)
        {
            if (logMessageReceived != null)
            {
                if (mainThread)
                {
                    logMessageReceived(condition, stackTrace, type);
                }
                else
                {
                    EngineHost.Post(() => logMessageReceived(condition, stackTrace, type));
                }
            }
            if (logMessageReceivedThreaded != null)
            {
                logMessageReceivedThreaded(condition, stackTrace, type);
            }
        }
    }
}
