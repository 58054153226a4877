// Stand-in for Unity's Screen, Cursor, Camera and ScreenCapture (no display: state and records).
using System.Collections.Generic;

namespace UnityEngine
{
    public enum FullScreenMode { ExclusiveFullScreen = 0, FullScreenWindow = 1, MaximizedWindow = 2, Windowed = 3 }

    public static class Screen
    {
        // A small fixed list, ascending as Unity lists them.
        private static readonly Resolution[] all =
        {
            new Resolution(1280, 720, 60), new Resolution(1280, 720, 144),
            new Resolution(1600, 900, 60), new Resolution(1600, 900, 144),
            new Resolution(1920, 1080, 60), new Resolution(1920, 1080, 144),
            new Resolution(2560, 1440, 60), new Resolution(2560, 1440, 144),
        };

        public static Resolution[] resolutions => (Resolution[])all.Clone();
        public static Resolution currentResolution => new Resolution(width, height, 60);
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static bool fullScreen
        {
            get => fullScreenMode != FullScreenMode.Windowed;
            set => fullScreenMode = value ? FullScreenMode.FullScreenWindow : FullScreenMode.Windowed;
        }
        public static FullScreenMode fullScreenMode { get; set; } = FullScreenMode.FullScreenWindow;

        // The last SetResolution call, and how many there were.
        public static int lastSetWidth;
        public static int lastSetHeight;
        public static bool lastSetFullScreen;
        public static int lastSetRefreshRate;
        public static int setResolutionCount;

        public static void SetResolution(int width, int height, bool fullscreen) => SetResolution(width, height, fullscreen, 0);
        public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate)
            => SetResolution(width, height, fullscreen ? FullScreenMode.FullScreenWindow : FullScreenMode.Windowed, preferredRefreshRate);
        public static void SetResolution(int width, int height, FullScreenMode mode) => SetResolution(width, height, mode, 0);
        public static void SetResolution(int width, int height, FullScreenMode mode, int preferredRefreshRate)
        {
            lastSetWidth = width;
            lastSetHeight = height;
            lastSetFullScreen = mode != FullScreenMode.Windowed;
            lastSetRefreshRate = preferredRefreshRate;
            setResolutionCount++;
            Screen.width = width;
            Screen.height = height;
            fullScreenMode = mode;
        }
    }

    public enum CursorLockMode { None = 0, Locked = 1, Confined = 2 }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; } = CursorLockMode.None;
    }

    public class Camera : Behaviour
    {
        // The first live camera, else a placeholder made on demand.
        public static Camera main
        {
            get
            {
                var cam = FindObjectOfType<Camera>();
                if (cam == null) cam = new GameObject("Main Camera").AddComponent<Camera>();
                return cam;
            }
        }

        // No projection: screen and world coordinates are the same plain plane.
        public Vector3 ScreenToWorldPoint(Vector3 position) => position;
    }

    public static class ScreenCapture
    {
        // Nothing is captured; the requested file names are recorded.
        public static readonly List<string> captures = new List<string>();
        public static void CaptureScreenshot(string filename) => captures.Add(filename);
        public static void CaptureScreenshot(string filename, int superSize) => captures.Add(filename);
    }
}
