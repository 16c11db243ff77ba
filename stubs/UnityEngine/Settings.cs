// Stand-in for the Unity engine: settable engine state (Time, Screen, Application, Input) and Debug output to the console.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    /// <summary>Set by EngineLoop.Tick.</summary>
    public static class Time
    {
        public static float deltaTime;
        public static float time;
        public static int frameCount;
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed sizes here, unlike Unity, which reports the real screen or window.
        /// </summary>
        public static int width = 1334;
        public static int height = 750;
        public static Rect safeArea = new Rect(0, 0, 1334, 750);
    }

    public enum RuntimePlatform
    {
        OSXPlayer = 1,
        WindowsPlayer = 2,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        WebGLPlayer = 17
    }

    public static class Application
    {
        public static string dataPath = Path.Combine(AppContext.BaseDirectory, "Assets");
        public static string streamingAssetsPath = Path.Combine(dataPath, "StreamingAssets");
        public static string persistentDataPath = Path.Combine(Path.GetTempPath(), "Bramevan", "persistent");
        /// <summary>
        /// Fixed to LinuxPlayer whatever the host is, unlike Unity, which reports the platform it
        /// runs on.
        /// </summary>
        public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
        public static bool isPlaying = true;
    }

    public enum KeyCode
    {
        A = 97
    }

    /// <summary>Hold/HoldMouse press a key or mouse button for the next frame; Tick releases them at its end.</summary>
    public static class Input
    {
        internal static readonly HashSet<object> held = new HashSet<object>();

        public static void Hold(KeyCode key)
        {
            held.Add(key);
        }

        public static void HoldMouse(int button)
        {
            held.Add(button);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return held.Contains(key);
        }

        public static bool GetMouseButtonDown(int button)
        {
            return held.Contains(button);
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogWarning(object message)
        {
            Console.WriteLine("Warning: " + message);
        }

        public static void LogError(object message)
        {
            Console.Error.WriteLine("Error: " + message);
        }

        public static void LogException(Exception exception)
        {
            Console.Error.WriteLine(exception);
        }
    }
}
