// Stand-in for Unity's API, not the engine: globals with plain state, input from the keys that the
// host presses, and scene loads that the host carries out.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Application
    {
        public static int targetFrameRate = -1;

        /// <summary>
        /// Set by the host; the scripts keep their files under dataPath/Resources.
        /// </summary>
        public static string dataPath = ".";

        internal static bool quit;

        public static void Quit()
        {
            quit = true;
        }
    }

    public static class QualitySettings
    {
        public static int vSyncCount = 1;
    }

    public static class Screen
    {
        public static int width = 1920;
        public static int height = 1080;

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }

    public static class RenderSettings
    {
        public static Material skybox;
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
    }

    public enum KeyCode
    {
        A, C, D, F, K, M, P, S, W,
        Space,
        Escape,
        UpArrow,
        DownArrow,
        RightArrow,
        LeftArrow
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();

        public static bool GetKeyDown(KeyCode key) => down.Contains(key);

        public static bool GetKeyDown(string name) => GetKeyDown(Enum.Parse<KeyCode>(name, true));

        public static bool anyKeyDown => down.Count > 0;

        /// <summary>
        /// -1, 0 or 1 from the arrow and WASD keys held, without the engine's smoothing.
        /// </summary>
        public static float GetAxis(string axisName)
        {
            bool horizontal = axisName == "Horizontal";
            float plus = Held(horizontal ? KeyCode.D : KeyCode.W, horizontal ? KeyCode.RightArrow : KeyCode.UpArrow);
            float minus = Held(horizontal ? KeyCode.A : KeyCode.S, horizontal ? KeyCode.LeftArrow : KeyCode.DownArrow);
            return plus - minus;
        }

        private static float Held(KeyCode letter, KeyCode arrow) => held.Contains(letter) || held.Contains(arrow) ? 1 : 0;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>
        /// Takes effect at the end of the frame: the scene is emptied and loadedScene names the new one.
        /// </summary>
        public static void LoadScene(int sceneBuildIndex)
        {
            Host.pendingScene = sceneBuildIndex;
        }
    }
}
