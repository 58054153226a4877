/*
 * Drives the options overlay opened with Option.Show, whose callback stores the closing command in
 * command. Keys go through Game.PressKeys, followed by 0.25 s of frames by default. OpenOption
 * turns off the title manager so only the overlay reacts to keys. Rows are reached by counting
 * DownArrow presses from the top, so the tests depend on the menu's row order. Restart boots again
 * on the same data folder, so a value seen afterwards must have been saved.
 */
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// The options overlay as the callers open it (Option.Show after booting), driven by keys.
/// Title menu: continue, Display, GameSetting, Sound, KeySetting, System, Data, timming.
/// </summary>
public class OptionTests : GameTest
{
    /// <summary>
    /// Null until the overlay closes, which is what CloseOption and the tests wait on.
    /// </summary>
    string command;

    protected void Press(string keys, float seconds = 0.25f)
    {
        Game.PressKeys(keys);
        Run(seconds);
    }

    protected void Press(string keys, int times)
    {
        for (int i = 0; i < times; i++)
            Press(keys);
    }

    // 부른 씬의 메뉴는 멈추고 (TitleManager.OpenOption 처럼) 옵션을 연다
    void OpenOption(Option.SCENE scene = Option.SCENE.Title)
    {
        Boot();
        Object.FindObjectOfType<TitleManager>().gameObject.SetActive(false);
        // Show returns true when it opens the overlay.
        Assert.True(Option.Show(scene, c => command = c));
        // Waits for the overlay to exist and for the fade to end before keys are sent.
        RunUntil(() => Option.Instance != null && !Fader.isFading);
        Run(0.3f);
    }

    // 메뉴의 n 번째 창 열기
    void OpenWindow(int index)
    {
        // The index is the number of Downs from the first row.
        Press("DownArrow", index);
        Press("Return");
    }

    void CloseOption()
    {
        Press("Escape", 0.3f);
        RunUntil(() => command != null);
    }

    void Restart()
    {
        PlayerLoop.Reset();
        // Clearing allBundles makes the new boot reload song data from scratch.
        BundlePackage.allBundles = null;
        Game.Boot(dataPath);
        Boot();
    }

    [Theory]
    [InlineData(Option.SCENE.Title, 7, "timming")]
    [InlineData(Option.SCENE.Game, 2, "goSelect")]
    public void CloseButtonSendsItsCommandToTheCaller(Option.SCENE scene, int index, string expected)
    {
        OpenOption(scene);
        // The speed control appears only when opened from Game or Story.
        Assert.Equal(scene == Option.SCENE.Game || scene == Option.SCENE.Story, Object.FindObjectOfType<OptionSpeed>() != null);
        // A second Show while the overlay is open returns false and opens nothing.
        Assert.False(Option.Show(scene, null));

        // The Title menu's eighth row sends timming, while the Game menu's third row sends
        // goSelect.
        Press("DownArrow", index);
        Press("Return");
        RunUntil(() => command != null);

        Assert.Equal(expected, command);
        Assert.Null(Object.FindObjectOfType<Option>());
        Assert.False(Windows.isShowing);
    }

    [Fact]
    public void SettingsChangeClampAndAreKeptAfterRestart()
    {
        OpenOption();
        // 화면 : 창 모드 (오른쪽 끝), 해상도 두 번째, 주사율 120
        OpenWindow(1);
        Press("RightArrow", 2);
        Press("DownArrow");
        Press("LeftArrow");
        Press("RightArrow");
        Press("DownArrow");
        Press("LeftArrow");
        Assert.Equal((1920, 1080, false, 120), (Screen.lastSetWidth, Screen.lastSetHeight, Screen.lastSetFullScreen, Application.targetFrameRate));
        Press("Escape");

        // 게임 : 영상 끄기 (왼쪽 끝), 기어 우측 (미리보기도), 밝기 9, 8
        Press("DownArrow");
        Press("Return");
        Press("LeftArrow", 3);
        Press("DownArrow");
        Press("RightArrow", 3);
        // Moving the gear to the right also moves the preview to the fixed offset.
        Assert.Equal(Setting.GEAR_POSITION_OFFSET, Object.FindObjectOfType<GearPreview>().transform.localPosition.x);
        Press("DownArrow");
        Press("LeftArrow");
        Press("DownArrow");
        Press("LeftArrow", 2);
        Press("Escape");

        // 사운드 : 마스터 0 (아래 끝), 히트 7 (타격음 미리 듣기)
        Press("DownArrow");
        Press("Return");
        // Four Lefts bring the master volume to its lower bound, 0.
        Press("LeftArrow", 4);
        Press("DownArrow", 2);
        // Raising the hit volume plays the hit sound as a preview.
        Press("RightArrow", 1);
        var hit = (AudioSource)typeof(DirectWav).GetField("source", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(DirectWav.Instance);
        Assert.True(hit.isPlaying);
        Press("Escape");
        CloseOption();

        // The frame rate is cleared so its value after the restart must come from the saved
        // setting.
        Application.targetFrameRate = -1;
        Restart();
        var setting = BundlePackage.setting;
        Assert.Equal((DISPLAY_MODE.Window, 1, REFRESH_RATE.RATE120, 120), (setting.displayMode, setting.resolutionIndex, setting.refreshRate, Application.targetFrameRate));
        Assert.Equal((VIDEO_SHOW.BLIND, 2, 9, 8), (setting.videoShow, setting.gearPosition, setting.VideoBrightness, setting.GearBrightness));
        Assert.Equal((0, 7), (setting.VolumnMaster, setting.VolumnHit));
        var mixer = Resources.Load<AudioMixer>("Mixer");
        mixer.GetFloat("Master", out var master);
        mixer.GetFloat("HIT", out var volumnHit);
        // Master 0 maps to −80 dB. Hit 7 maps to 20 × log10(0.7), about −3.1 dB.
        Assert.Equal((-80f, Mathf.Log10(0.7f) * 20), (master, volumnHit));
    }

    [Fact]
    public void KeyRebindSwapsRefusesReturnAndEscapeCancels()
    {
        OpenOption();
        OpenWindow(4);
        Press("Return");
        Press("Return");
        Press("J");
        Press("RightArrow");
        Press("Return");
        Press("Escape");
        // J was the third lane's key, so assigning it to the first lane swaps them and D moves to
        // the third slot.
        Assert.Equal(new[] { KeyCode.J, KeyCode.F, KeyCode.D, KeyCode.K }, BundlePackage.setting.noteKey4);
        Press("Escape");
        CloseOption();

        Restart();
        Assert.Equal(new[] { KeyCode.J, KeyCode.F, KeyCode.D, KeyCode.K }, BundlePackage.setting.noteKey4);
    }

    [Fact]
    public void ExportWritesSixEncryptedSavesThenQuits()
    {
        OpenOption();
        // The Data window's first button exports the saves and then quits the application.
        ConfirmData(0);
        RunUntil(() => Application.isQuitting, 3f);

        // Saves are written to a SaveData folder beside Data. That folder is the last one opened.
        var folder = Path.Combine(Path.GetDirectoryName(dataPath), "SaveData");
        Assert.Equal(folder, Application.openedUrls.Last());
        var saves = new (string, object)[]
        {
            ("UserRecord", GameAssets.userRecord.value), ("UserCloset", GameAssets.closet.value), ("Story", GameAssets.story.value),
            ("Archivement", GameAssets.archivement.value), ("Setting", GameAssets.setting.value), ("User", GameAssets.user.value),
        };
        // There is exactly one file per save, named after it with a .lordetra extension.
        Assert.Equal(saves.Select(s => s.Item1 + ".lordetra").OrderBy(n => n), Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(n => n));
        foreach (var (file, value) in saves)
            Assert.True(JToken.DeepEquals(JToken.Parse(JsonUtility.ToJson(value)),
                JToken.Parse(CryptManager.Decrypt(File.ReadAllText(Path.Combine(folder, file + ".lordetra"))))), file);
        // Clears the quit flag set by the export.
        Application.ResetQuit();
    }

    // 데이터 창의 n 번째 버튼, 팝업에서 "예"
    void ConfirmData(int index)
    {
        OpenWindow(6);
        Press("DownArrow", index);
        // The first Return opens the confirm popup. Waiting 0.4 s lets it accept the second Return
        // as yes.
        Press("Return", 0.4f);
        Press("Return");
    }

    [Fact]
    public void ResetSettingsThenResetAllReloadFromDataLoad()
    {
        OpenOption();
        // Resetting settings puts the gear position back to 0 but keeps the user name. Both resets
        // reload through DataLoad.
        BundlePackage.setting.gearPosition = 2;
        BundlePackage.user.UserName = "지울 유저";
        var userID = BundlePackage.user.UserID;
        ConfirmData(1);
        RunUntil(() => SceneManager.GetActiveScene().name == "DataLoad");
        RunUntil(() => SceneManager.GetActiveScene().name == "Title");
        Assert.Equal((0, "지울 유저"), (BundlePackage.setting.gearPosition, BundlePackage.user.UserName));

        OpenOption();
        // Resetting everything clears the name and issues a new user ID.
        ConfirmData(2);
        RunUntil(() => SceneManager.GetActiveScene().name == "DataLoad");
        RunUntil(() => SceneManager.GetActiveScene().name == "Title");
        Assert.Equal(string.Empty, BundlePackage.user.UserName);
        Assert.NotEqual(userID, BundlePackage.user.UserID);
    }

    [Fact]
    public void StoryResetDeletesStoryData()
    {
        OpenOption();
        BundlePackage.story.value.isStoryData = true;
        BundlePackage.story.SaveStory();
        // Return on the System window opens a confirm popup, and the second Return accepts it.
        OpenWindow(5);
        Press("Return", 0.4f);
        Press("Return");

        Assert.False(BundlePackage.story.value.isStoryData);
        // The saved copy under USER_STORY is cleared too, not just the value in memory.
        Assert.DoesNotContain("\"isStoryData\": true", CryptManager.Decrypt(PlayerPrefs.GetString("USER_STORY")));
    }
}
