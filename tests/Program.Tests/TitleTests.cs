/*
 * Tests the title scene flows by pressing key strings and checking screen text, the active scene
 * and saved data. The flows are name entry, the menu branches, credits, exit, tips, the patch
 * link, popups, achievement toasts, the gift scene and the record upload. ShownMenu finds the
 * enabled MenuWindow under a TitleManager, so its name tells which panel is open, or null when
 * none is. SavedUser and Achieved decrypt what the game wrote to PlayerPrefs, so the asserts check
 * persisted state, not only memory. The upload test runs an HttpListener on a free local port and
 * points the upload address at it before Boot.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

#pragma warning disable CS0649, xUnit1031 // filled by JsonUtility; the receiver is waited for

public class TitleTests : GameTest
{
    // 한 줄의 키를 누르고 잠시 진행
    void Key(string line, float after = 0.2f)
    {
        Game.PressKeys(line);
        Run(after);
    }

    void Keys(string line, int count)
    {
        for (int i = 0; i < count; i++)
            Key(line);
    }

    static MenuWindow ShownMenu => UnityEngine.Object.FindObjectsOfType<MenuWindow>().FirstOrDefault(m => m.enabled && m.GetComponentInParent<TitleManager>() != null);

    static string SavedUser => CryptManager.Decrypt(PlayerPrefs.GetString("USER_INFO"));

    /// <summary>
    /// First throws if the id is missing; achieved means currentLevel above 0.
    /// </summary>
    static bool Achieved(ARCHIVEMENT id) =>
        JsonUtility.FromJson<Archivement>(CryptManager.Decrypt(PlayerPrefs.GetString("USER_ARCHIVEMENT")))
            .archiveDatas.First(a => a.id == id).currentLevel > 0;

    // 이름이 있는 유저로 타이틀 메뉴까지
    void ToMenu(bool storyData = false)
    {
        ToTitleMenu(storyData);
        Assert.NotNull(ShownMenu);
    }

    [Fact]
    public void NameWindowRefusesEmptyNameThenSavesTypedOne()
    {
        Boot();
        RunUntil(() => Windows.isShowing, 3f);

        // Return with nothing typed shows the prompt and leaves the window open.
        Key("Return");
        Assert.Contains("닉네임을 입력해주세요.", ScreenText.Lines);
        Assert.True(Windows.isShowing);

        // LeftShift+ and LeftShift- bracket K, making it upper case; Backspace removes X, leaving
        // Kim.
        Key("LeftShift+");
        Key("K");
        Key("LeftShift-");
        Key("I");
        Key("M");
        Key("X");
        Key("Backspace");
        Key("Return", 0.8f);
        Assert.Equal("Kim", BundlePackage.user.UserName);
        Assert.Equal("Kim", JsonUtility.FromJson<User>(SavedUser).UserName);
        // After saving, no menu is shown until Space opens MenuPanel1.
        Assert.Null(ShownMenu);

        Key("Space");
        Assert.Equal("MenuPanel1", ShownMenu.name);
    }

    [Fact]
    public void NormalModeLoadsMainAndSavesTitleIndex()
    {
        ToMenu();
        Key("DownArrow");
        Key("Return");
        RunUntil(() => SceneManager.GetActiveScene().name == "Main", 2f);
        Assert.False(BundlePackage.user.isStoryMode);
        // One DownArrow from the first entry saves TitleIndex 1.
        Assert.Equal(1, JsonUtility.FromJson<User>(SavedUser).TitleIndex);
    }

    // 새 스토리 : 고른 난이도로 StoryBundle.NewSaveFile, 그 뒤 StoryMain
    [Fact]
    public void NewStoryWithoutSaveStartsWithTheDifficulty()
    {
        ToMenu();
        Key("Return");
        Key("Return");
        // Two DownArrow presses move from Easy to Hard, so only HardText is active.
        Keys("DownArrow", 2);
        Assert.Equal(new[] { false, false, true, false, false },
            new[] { "EasyText", "NormalText", "HardText", "TrialsText", "HellText" }.Select(n => ShownMenu.transform.Find(n).gameObject.activeSelf));
        Key("Return", 1f);
        // Without an existing save no YES confirmation appears.
        Assert.DoesNotContain("YES", ScreenText.Lines);
        Assert.Equal(STORY_DIFFICULT.Hard, BundlePackage.story.value.difficult);
        Assert.Equal("StoryMain", SceneManager.GetActiveScene().name);
        Assert.True(BundlePackage.user.isStoryMode);
    }

    [Fact]
    public void NewStoryOverExistingSaveAsksFirst()
    {
        ToMenu(storyData: true);
        Key("Return");
        Key("UpArrow");
        Key("Return");
        Key("DownArrow");
        Key("Return", 0.3f);
        // With a save present, a new story first asks with a YES popup.
        Assert.Contains("YES", ScreenText.Lines);

        Key("RightArrow");
        Key("Return", 1f);
        // Declining closes the window and keeps the Easy save, and MenuPanel3 stays shown.
        Assert.False(Windows.isShowing);
        Assert.Equal(STORY_DIFFICULT.Easy, BundlePackage.story.value.difficult);
        Assert.Equal("MenuPanel3", ShownMenu.name);

        Key("Return", 0.3f);
        Key("Return", 1f);
        // Two more Returns replace the save with a Normal story.
        Assert.Equal(STORY_DIFFICULT.Normal, BundlePackage.story.value.difficult);
    }

    [Theory]
    [InlineData(false, "Title")]
    [InlineData(true, "StoryMain")]
    public void ContinueNeedsStorySave(bool storyData, string scene)
    {
        ToMenu(storyData);
        Key("Return");
        if (!storyData) Key("DownArrow");
        Key("Return", 1f);
        // With no save the scene stays Title and story mode stays off.
        Assert.Equal(scene, SceneManager.GetActiveScene().name);
        Assert.Equal(storyData, BundlePackage.user.isStoryMode);
    }

    [Fact]
    public void CreditsGiveHelpMeAndHentaiThenCloseToMenu()
    {
        ToMenu();
        Keys("DownArrow", 3);
        Key("Return", 1.2f);
        Assert.Contains("Member01", ScreenText.Lines);
        Assert.Contains(ScreenText.Lines, l => l.StartsWith("3개월이 어떻게"));

        Keys("Return", 3);
        Key("RightArrow");
        Keys("Return", 2);
        // Hentai is checked just before and just after the Return that earns it.
        Assert.False(Achieved(ARCHIVEMENT.Hentai));
        Key("Return");
        Assert.True(Achieved(ARCHIVEMENT.Hentai));

        Keys("RightArrow", 6);
        Key("DownArrow");
        Keys("RightArrow", 7);
        Key("DownArrow");
        // HelpMe is earned only after the last run of RightArrow presses.
        Assert.False(Achieved(ARCHIVEMENT.HelpMe));
        Keys("RightArrow", 7);
        Assert.True(Achieved(ARCHIVEMENT.HelpMe));
        Assert.Contains("살려주세요!", ScreenText.Lines);

        Key("Escape");
        Assert.Equal("MenuPanel1", ShownMenu.name);
    }

    [Fact]
    public void ExitSavesGoodByeAndQuitsAfterThePopup()
    {
        // Clears any quit flag left behind; it is cleared again at the end.
        Application.ResetQuit();
        ToMenu();
        Keys("UpArrow", 1);
        Key("Return", 1f);
        Assert.True(Achieved(ARCHIVEMENT.GoodBye));
        // The achievement is saved and its popup shown while the game has not quit yet.
        Assert.True(ArchivementPopup.Instance.IsShowing);
        Assert.False(Application.isQuitting);
        RunUntil(() => Application.isQuitting, 2f);
        Application.ResetQuit();
    }

    [Fact]
    public void TipsRotateOnTheTitle()
    {
        Boot();
        int Tips() => ScreenText.Lines.Count(l => l.Contains("키"));
        int shown = Tips();
        Assert.Equal(2, shown);
        Run(10.1f);
        // Two tip lines with 키 show at boot, and four more have been shown after 10.1 s.
        Assert.Equal(shown + 4, Tips());
    }

    [Fact]
    public void TabOpensPatchPageWhenSet()
    {
        Game.patchUrl = "http://127.0.0.1/patch";
        try
        {
            ToMenu();
            Key("Tab");
            Assert.Contains("[OpenURL] http://127.0.0.1/patch", ScreenText.Lines);
        }
        finally { Game.patchUrl = null; }
    }

    [Fact]
    public void PopupChoosesByKeysAndEscapeTakesLastOption()
    {
        Boot();
        BundlePackage.user.UserName = "Tester";
        int chosen = -1;
        Popup.Instance.Show("셋 중 하나", "A", "B", "C", i => chosen = i);
        // The second Show is ignored while the first popup is open, so chosen ends as 2 from
        // A/B/C, not 10 + i.
        Popup.Instance.Show("끼어든 팝업", "X", "Y", i => chosen = 10 + i); // 떠 있는 팝업이 그대로
        Run(0.2f);
        Keys("RightArrow", 3);
        Key("Return");
        Assert.Equal(2, chosen);

        Popup.Instance.Show("둘 중 하나", "A", "B", i => chosen = i);
        Run(0.2f);
        Key("Escape");
        // Escape picks the last option, index 1 of two.
        Assert.Equal(1, chosen);

        bool confirmed = false;
        Popup.Instance.Show("확인만", () => confirmed = true);
        Run(0.2f);
        Key("Return");
        Assert.True(confirmed);
        Assert.Contains("확인만", ScreenText.Lines);

        SystemPopup.Instance.Show("알림");
        Assert.Contains("알림", ScreenText.Lines);
    }

    [Fact]
    public void AchievementToastsQueueAcrossScenes()
    {
        Boot();
        BundlePackage.archivement.OnCheck(ARCHIVEMENT.HelpMe, true);
        BundlePackage.archivement.OnCheck(ARCHIVEMENT.Hentai, true);
        Run(0.5f);
        Assert.Contains("살려주세요!", ScreenText.Lines);
        // Toasts queue: only the first shows after 0.5 s.
        Assert.DoesNotContain("헨타이", ScreenText.Lines);

        SceneManager.LoadScene("Title");
        Run(3f);
        Assert.Contains("헨타이", ScreenText.Lines);
        // The second toast shows after a scene load, and one ArchivementPopup exists.
        Assert.Single(UnityEngine.Object.FindObjectsOfType<ArchivementPopup>());
    }

    [Fact]
    public void GiftPlaysBingoThenReturnGoesToTitle()
    {
        var to = Path.Combine(dataPath, "Music", "BINGO");
        Directory.CreateDirectory(to);
        // Sample02's files are copied into Music/BINGO with the name swapped, giving the gift
        // scene a BINGO song.
        foreach (var file in Directory.GetFiles(Path.Combine(dataPath, "Music", "Sample02")))
            File.Copy(file, Path.Combine(to, Path.GetFileName(file).Replace("Sample02", "BINGO")));

        Boot("Gift");
        Assert.Equal(1, PlayerPrefs.GetInt("GIFT_BINGO"));
        Run(3f);
        var audio = UnityEngine.Object.FindObjectOfType<GiftMusic>().GetComponentsInChildren<AudioSource>().Single();
        Assert.True(audio.isPlaying);
        Assert.True(audio.clip.length > 0f);

        Run(18f);
        Key("Return");
        RunUntil(() => SceneManager.GetActiveScene().name == "Title", 2f);
    }

    [Fact]
    public void TitleUploadsTheRecordToTheSetAddress()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        // Port 0 lets the system pick a free port; the probe is stopped so HttpListener can bind
        // it.
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        using var listener = new HttpListener();
        listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        listener.Start();
        // The accept is started before Boot so the upload made at boot is received.
        var received = listener.GetContextAsync();

        var before = GoogleSheetManager.uploadUrl;
        GoogleSheetManager.uploadUrl = $"http://127.0.0.1:{port}/exec";
        try
        {
            Boot();
            // Waits up to 5 s for the POST; the old address is restored in finally.
            Assert.True(received.Wait(5000));
        }
        finally { GoogleSheetManager.uploadUrl = before; }

        var context = received.Result;
        string body = new StreamReader(context.Request.InputStream).ReadToEnd();
        context.Response.Close();
        Assert.Equal("POST", context.Request.HttpMethod);
        Assert.StartsWith("json=", body);
        // Substring(5) drops the json= prefix before unescaping the JSON.
        var message = JsonUtility.FromJson<UploadMessage>(Uri.UnescapeDataString(body.Substring(5)));
        Assert.Equal("Upload", message.msg);
        Assert.Equal(BundlePackage.user.UserID, message.value.id);
        // The record arrives in parts and is joined back into one JSON text.
        var record = string.Concat(message.value.jsons);
        Assert.StartsWith("{", record);
        Assert.Contains("\"rowList\":", record);
    }

    /// <summary>
    /// JsonUtility fills only [Serializable] classes through public fields.
    /// </summary>
    [Serializable] class UploadMessage { public string msg; public UploadSheet value; }
    [Serializable] class UploadSheet { public string id; public string[] jsons; }
}
