/*
 * Runs the timing calibration scenes with key strings sent through Game.PressKeys. The first test
 * enters from the title option menu and steps through the three guides. It checks how the bracket
 * keys change SyncOffset and how Plus, Equals and Minus change NoteOffset, then checks that the
 * result is saved. The second test loads the demo guide directly to check clamping at the limits,
 * the hit-offset readout, looping, the option menu and F5. Guide returns the root object name of
 * the current TimmingGuide, so it tells which guide is active.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// The timing calibration: the guides MusicSync -> NoteSync -> Demo with their hotkeys.
/// </summary>
public class TimmingTests : GameTest
{
    void Press(string keys, float seconds = 0.25f)
    {
        Game.PressKeys(keys);
        Run(seconds);
    }

    /// <summary>
    /// Null when no TimmingGuide exists.
    /// </summary>
    static string Guide => Object.FindObjectOfType<TimmingGuide>()?.transform.root.name;

    // 안내 두 장을 넘기고 단축키를 받을 때까지
    void SkipTutorial()
    {
        Run(1f);
        Press("Return", 0.5f);
        Press("Return", 1.5f);
    }

    // Return, 팝업에서 "예"
    void Confirm()
    {
        Press("Return", 0.4f);
        Press("Return", 0.5f);
    }

    [Fact]
    public void CalibrationFromTitleOptionRunsEachGuideAndReturnsToTitle()
    {
        ToTitleMenu();
        // A non-zero offset is set first so the reset to 0 on entry is visible.
        BundlePackage.user.SyncOffset = 7;
        Run(0.6f);
        foreach (var key in new[] { "DownArrow", "DownArrow", "Return" })
            Press(key);
        RunUntil(() => Option.Instance != null);
        Run(0.3f);
        // Seven DownArrow presses move to the calibration entry in the option list.
        for (int i = 0; i < 7; i++)
            Press("DownArrow");
        Press("Return");
        RunUntil(() => SceneManager.GetActiveScene().name == "Timming");

        Assert.Equal("GuideMusicSync", Guide);
        Assert.Equal((0, 0), (BundlePackage.user.SyncOffset, BundlePackage.user.NoteOffset));
        SkipTutorial();
        Press("RightBracket");
        Press("Equals");
        // RightBracket raised SyncOffset 0 -> 1, and Equals left NoteOffset at 0 in this guide.
        Assert.Equal((1, 0), (BundlePackage.user.SyncOffset, BundlePackage.user.NoteOffset));
        Confirm();

        Assert.Equal("GuideNoteSync", Guide);
        SkipTutorial();
        Press("Equals");
        Press("Minus");
        Press("Minus");
        Press("RightBracket");
        // Equals, then two Minus, take NoteOffset 0 -> 1 -> -1; RightBracket leaves SyncOffset at
        // 1 in this guide.
        Assert.Equal((1, -1), (BundlePackage.user.SyncOffset, BundlePackage.user.NoteOffset));
        Confirm();

        Assert.Equal("GuideDemo", Guide);
        SkipTutorial();
        Confirm();
        RunUntil(() => SceneManager.GetActiveScene().name == "Title");
        // The offsets must also be in the decrypted USER_INFO pref after returning to Title.
        var saved = JsonUtility.FromJson<User>(CryptManager.Decrypt(PlayerPrefs.GetString("USER_INFO")));
        Assert.Equal((1, -1), (saved.SyncOffset, saved.NoteOffset));
    }

    [Fact]
    public void DemoClampsOffsetsShowsHitOffsetLoopsAndF5ResetsTutorial()
    {
        Boot();
        // 곡의 시작 대기 중에 나온 뒤에 와도 채보가 음악에 맞는다
        BundlePackage.user.selectedBundle = BundlePackage.allBundles.First(b => b.rootFileName == "Sample01");
        var loaded = false;
        BundlePackage.user.selectedBundle.UpdateMusic(() => loaded = true);
        RunUntil(() => loaded);
        SceneManager.LoadScene("Game");
        Run(1.5f);
        Press("Escape", 0.5f);
        Object.FindObjectOfType<Option>().OnCloseOption("goSelect");
        RunUntil(() => SceneManager.GetActiveScene().name == "Main");

        BundlePackage.user.IsTutorial(TUTORIAL.TimmingStart);
        BundlePackage.user.IsTutorial(TUTORIAL.TimmingEnd);
        // Both offsets start at their limits so the next presses test the clamp.
        BundlePackage.user.SyncOffset = User.MAX_SYNC_OFFSET;
        BundlePackage.user.NoteOffset = User.MIN_NOTE_OFFSET;
        TimmingGuide.beforeScene = "Title";
        SceneManager.LoadScene("Timming");
        RunUntil(() => SceneManager.GetActiveScene().name == "Timming");
        Assert.Equal("GuideDemo", Guide);
        Run(1.5f);

        Press("RightBracket");
        Press("Minus");
        // RightBracket above MAX and Minus below MIN change nothing.
        Assert.Equal((User.MAX_SYNC_OFFSET, User.MIN_NOTE_OFFSET), (BundlePackage.user.SyncOffset, BundlePackage.user.NoteOffset));
        Press("LeftBracket");
        Press("Plus");
        // LeftBracket and Plus each move one step back inside the range.
        Assert.Equal((User.MAX_SYNC_OFFSET - 1, User.MIN_NOTE_OFFSET + 1), (BundlePackage.user.SyncOffset, BundlePackage.user.NoteOffset));

        // 첫 노트 (2초, D 라인) 에 맞춰 치면 오차가 보인다
        RunUntil(() => Generator.deltaCurrentMilliSec >= 2000 - 20);
        Press("D", 0.1f);
        Assert.Contains(ScreenText.Lines, l => l.Contains("평균 : ") && !l.StartsWith("오차값"));
        // 채보가 끝나면 다시 처음부터
        RunUntil(() => ScreenText.Lines.Count(l => l.StartsWith("오차값을 측정해봅시다")) >= 2);

        // Escape 로 옵션 (싱크 조절용 메뉴), 닫으면 계속
        Press("Escape", 0.5f);
        Assert.Equal(Option.SCENE.Timming, Option.scene);
        Press("Escape", 0.5f);
        RunUntil(() => Option.Instance == null);

        // F5 then Return go back to the first guide.
        Press("F5", 0.4f);
        Press("Return");
        RunUntil(() => Guide == "GuideMusicSync");
    }
}
