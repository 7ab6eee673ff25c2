// Stand-in for the Unity engine's device types: a fixed 1280x720 screen, an input with nothing
// pressed and no touches, fixed system info; vibration and movies do nothing.
using System;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Escape = 27,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
    }

    public enum FullScreenMovieControlMode
    {
        Full = 0,
        Minimal = 1,
        CancelOnInput = 2,
        Hidden = 3,
    }

    public enum FullScreenMovieScalingMode
    {
        None = 0,
        AspectFit = 1,
        AspectFill = 2,
        Fill = 3,
    }

    public sealed class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        public static int width
        {
            get { return 1280; }
        }

        public static int height
        {
            get { return 720; }
        }

        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public static class Input
    {
        public static int touchCount
        {
            get { return 0; }
        }

        public static bool GetKey(KeyCode key)
        {
            return false;
        }

        public static bool GetKey(string name)
        {
            return false;
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return false;
        }
    }

    public static class SystemInfo
    {
        public static int processorCount
        {
            get { return Environment.ProcessorCount; }
        }

        public static int systemMemorySize
        {
            // Always 4096 in this stub; Unity reports the device's actual memory in megabytes.
            get { return 4096; }
        }

        public static string graphicsDeviceVendor
        {
            get { return "None"; }
        }

        public static string graphicsDeviceName
        {
            get { return "Null Device"; }
        }

        public static string deviceModel
        {
            get { return "PC"; }
        }

        public static string operatingSystem
        {
            get { return Environment.OSVersion.ToString(); }
        }
    }

    public static class Handheld
    {
        public static void Vibrate()
        {
        }

        public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode)
        {
            Debug.Log("Handheld.PlayFullScreenMovie: " + path);
            return true;
        }
    }

    public static class QualitySettings
    {
        private static int s_Level = 2;

        public static string[] names
        {
            get { return new[] { "Low", "Medium", "High" }; }
        }

        public static int vSyncCount { get; set; }

        public static void SetQualityLevel(int index)
        {
            s_Level = Mathf.Clamp(index, 0, names.Length - 1);
        }

        public static void SetQualityLevel(int index, bool applyExpensiveChanges)
        {
            // applyExpensiveChanges is ignored here; Unity uses it to decide whether costly
            // changes such as anti-aliasing apply at once.
            SetQualityLevel(index);
        }
    }

    public static class GL
    {
        public static bool invertCulling { get; set; }

        public static void SetRevertBackfacing(bool revertBackFaces)
        {
            invertCulling = revertBackFaces;
        }
    }
}
