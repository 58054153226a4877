// Stand-in for Unity's Application static class.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        private static string _dataPath = Path.Combine(AppContext.BaseDirectory, "Data");

        // The game's data folder (Unity's <Game>_Data). The player and the tests set it.
        public static string dataPath
        {
            get => _dataPath;
            set => _dataPath = value == null ? null : Path.GetFullPath(value).Replace('\\', '/').TrimEnd('/');
        }
        public static void SetDataPath(string path) => dataPath = path;

        public static string version { get; set; } = "1.0.0";
        public static int targetFrameRate { get; set; } = -1;
        public static bool isFocused { get; set; } = true;

        // Quit() only records the request: the player listens to quitRequested, ends its run
        // and sends OnApplicationQuit itself.
        public static bool isQuitting { get; private set; }
        public static event Action quitRequested;
        public static void Quit()
        {
            isQuitting = true;
            quitRequested?.Invoke();
        }
        public static void ResetQuit() => isQuitting = false;

        // OpenURL opens nothing: it prints the address and records it.
        public static readonly List<string> openedUrls = new List<string>();
        public static void OpenURL(string url)
        {
            openedUrls.Add(url);
            ScreenText.Show("[OpenURL] " + url);
        }
    }
}
