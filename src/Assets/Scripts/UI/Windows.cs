/*
 * Static registry of open window objects, where isShowing is true while any remain registered;
 * Popup adds itself on show and removes itself on release. StartUpdater separately launches the
 * launcher executable in the update folder under the game root.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using UnityEngine;

public static class Windows
{
    private static List<GameObject> openWindows = new List<GameObject>();

    public static bool isShowing
    {
        get { return openWindows.Count > 0; }
    }

    /// <summary>
    /// A window already registered is not added twice, so a single CloseWindow removes it.
    /// </summary>
    public static void OpenWindow(GameObject window)
    {
        if (!openWindows.Contains(window))
            openWindows.Add(window);
    }

    public static void CloseWindow(GameObject window)
    {
        openWindows.Remove(window);
    }

    public static void ResetWindow()
    {
        openWindows.Clear();
    }

    public static void StartUpdater()
    {
        var updatePath = Path.Combine(DALTENIA.Version.VersionBundle.rootGamePath, "DALTENIA_Update");
        var launcherName = "DALTENIA_Launcher.exe";

        var process = new Process();
        var info = new ProcessStartInfo();
        info.FileName = Path.Combine(updatePath, launcherName);
        info.WorkingDirectory = updatePath;
        info.UseShellExecute = false;
        process.EnableRaisingEvents = false;
        process.StartInfo = info;
        process.Start();
        // Process.Close only frees the handle; the launched program keeps running.
        process.Close();
    }
}
