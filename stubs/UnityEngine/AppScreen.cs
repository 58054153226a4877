// Stand-in for Unity's Screen, Cursor, Camera and ScreenCapture (no display: state and records).
namespace UnityEngine
{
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
        public static int height { get; private set; } = 1080;

        // The last SetResolution call.
        public static int lastSetWidth;
        public static int lastSetHeight;
        public static bool lastSetFullScreen;

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            lastSetWidth = width;
            lastSetHeight = height;
            lastSetFullScreen = fullscreen;
            Screen.height = height;
        }
    }

    public enum CursorLockMode { None = 0, Locked = 1 }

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
        // Nothing is captured.
        public static void CaptureScreenshot(string filename) { }
    }
}
