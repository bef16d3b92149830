// A stand-in for the Unity engine, not the engine: input, time, window, log and scene loading.
using System;

namespace UnityEngine
{
    /// <summary>
    /// The keys the scripts read.
    /// </summary>
    public enum KeyCode
    {
        LeftArrow,
        RightArrow,
        UpArrow,
        DownArrow,
        P,
        R,
        M,
        F2,
        KeypadPlus,
        KeypadMinus,
        KeypadMultiply,
        KeypadDivide,
        Backspace,
    }

    public static class Input
    {
        /// <summary>
        /// True only in the frame that the key went down.
        /// </summary>
        public static bool GetKeyDown(KeyCode key)
        {
            return Array.IndexOf(StandInHost.keysDown, key) >= 0;
        }
    }

    public static class Time
    {
        internal static double clock;

        /// <summary>
        /// Seconds at the start of this frame.
        /// </summary>
        public static float time
        {
            get { return (float)clock; }
        }

        public static float deltaTime { get; internal set; }
    }

    public static class Screen
    {
        public static int width { get; private set; }
        public static int height { get; private set; }
        public static bool fullScreen { get; set; }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>
        /// The current scene ends and the named one is built at the end of the frame.
        /// </summary>
        public static void LoadScene(string sceneName)
        {
            StandInHost.sceneToLoad = sceneName;
        }
    }
}
