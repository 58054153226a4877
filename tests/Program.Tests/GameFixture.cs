using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The engine stand-in and the game hold static state: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test gets a fresh copy of the shipped data folder and a fresh engine, booted as the player does.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly string dataPath;

    protected GameTest()
    {
        PlayerLoop.Reset();
        Windows.ResetWindow();
        var root = Path.Combine(Path.GetTempPath(), "program-tests", Guid.NewGuid().ToString("N"));
        dataPath = Path.Combine(root, "Data");
        Copy(Path.Combine(AppContext.BaseDirectory, "Data"), dataPath);
        BundlePackage.allBundles = null;
        Game.Boot(dataPath);
    }

    public void Dispose()
    {
        PlayerLoop.Reset();
        try { Directory.Delete(Path.GetDirectoryName(dataPath), true); } catch (IOException) { }
    }

    static void Copy(string from, string to)
    {
        Directory.CreateDirectory(to);
        foreach (var file in Directory.GetFiles(from))
            File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
        foreach (var dir in Directory.GetDirectories(from))
            Copy(dir, Path.Combine(to, Path.GetFileName(dir)));
    }

    /// <summary>
    /// Runs frames of 1/60 s until the condition holds; fails after the given game time.
    /// </summary>
    protected void RunUntil(Func<bool> condition, float seconds = 10f)
    {
        for (float time = 0; time < seconds; time += 1 / 60f)
        {
            PlayerLoop.RunFrame(1 / 60f);
            if (condition())
                return;
        }
        Assert.Fail($"not reached in {seconds} s (scene {SceneManager.GetActiveScene().name})");
    }

    protected void Run(float seconds)
    {
        for (float time = 0; time < seconds; time += 1 / 60f)
            PlayerLoop.RunFrame(1 / 60f);
    }

    protected void Boot(string scene = "Title")
    {
        SceneManager.LoadScene("DataLoad");
        RunUntil(() => SceneManager.GetActiveScene().name == scene);
    }
}
