// Stand-in for UnityEngine.Application: scene loading by name (see Engine), platform and paths, Quit and OpenURL (logged).
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        [ThreadStatic]
        static bool _inLogCallback;

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            var handler = logMessageReceived;
            if (handler == null || _inLogCallback)
            {
                return;
            }
            _inLogCallback = true;
            try
            {
                handler(condition, stackTrace, type);
            }
            catch (Exception e)
            {
                Console.Out.WriteLine("Exception: " + e);
            }
            finally
            {
                _inLogCallback = false;
            }
        }

        public static string loadedLevelName { get; internal set; } = "";

        public static void LoadLevel(string name)
        {
            Engine.QueueLoad(name, false);
        }

        public static AsyncOperation LoadLevelAsync(string name)
        {
            return Engine.QueueLoad(name, false);
        }

        public static AsyncOperation LoadLevelAdditiveAsync(string name)
        {
            return Engine.QueueLoad(name, true);
        }

        public static RuntimePlatform platform
        {
            get { return Engine.Platform; }
        }

        public static SystemLanguage systemLanguage
        {
            get { return Engine.Language; }
        }

        public static int targetFrameRate { get; set; } = -1;

        public static string dataPath
        {
            get
            {
                var resources = Engine.ResourcesPath;
                // Unity gives the player's data folder, but this stub gives the folder that holds
                // Engine.ResourcesPath, or else the program's base directory without trailing
                // separators.
                return resources != null ? Path.GetDirectoryName(resources) : AppContext.BaseDirectory.TrimEnd('/', '\\');
            }
        }

        public static string persistentDataPath
        {
            get { return Engine.DataFolder("persistent"); }
        }

        public static string temporaryCachePath
        {
            get { return Engine.DataFolder("cache"); }
        }

        public static void Quit()
        {
            Debug.Log("Application.Quit");
            Engine.Quit();
        }

        public static void OpenURL(string url)
        {
            // Only logs the URL, unlike Unity, which hands it to the system to open.
            Debug.Log("Application.OpenURL: " + url);
        }
    }
}
