// Stand-in for Unity 4's UnityEngine (not the real engine): Application (platform, data folder, level loading) and RuntimePlatform.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        OSXWebPlayer = 3,
        OSXDashboardPlayer = 4,
        WindowsWebPlayer = 5,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        XBOX360 = 10,
        PS3 = 9,
        Android = 11,
        NaCl = 12,
        LinuxPlayer = 13,
        FlashPlayer = 15,
        MetroPlayerX86 = 18,
        MetroPlayerX64 = 19,
        MetroPlayerARM = 20,
        WP8Player = 21,
        BB10Player = 22,
        TizenPlayer = 23,
        PSP2 = 24,
        PS4 = 25,
        PSMPlayer = 26,
        XboxOne = 27
    }

    public sealed class Application
    {
        private static RuntimePlatform _platform = RuntimePlatform.WindowsPlayer;
        private static string _persistentDataPath;
        private static string _loadedLevelName;
        private static int _loadedLevel = -1;

        // Settable by the driver.
        public static RuntimePlatform platform
        {
            get { return _platform; }
            set { _platform = value; }
        }

        // Settable by the driver; defaults to "unity-standin-data" in the temp folder. The folder
        // is created when read.
        public static string persistentDataPath
        {
            get
            {
                if (string.IsNullOrEmpty(_persistentDataPath))
                {
                    _persistentDataPath = Path.Combine(Path.GetTempPath(), "unity-standin-data");
                }
                try
                {
                    Directory.CreateDirectory(_persistentDataPath);
                }
                catch (Exception)
                {
                }
                return _persistentDataPath;
            }
            set
            {
                _persistentDataPath = value;
                PlayerPrefs.ClearCache();
            }
        }

        public static string loadedLevelName
        {
            get { return _loadedLevelName; }
        }

        // Takes effect at the end of the frame.
        public static void LoadLevel(string name)
        {
            Engine.RequestLoadLevel(name);
        }

        internal static void SetLoadedLevel(string name, int index)
        {
            _loadedLevelName = name;
            _loadedLevel = index;
        }
    }
}
