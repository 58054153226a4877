/*
 * Drives the song-select scene as reached from Title in normal mode. Press sends each key as a tap
 * followed by 0.2 s of frames. The constructor clears the static window and popup flags and trims
 * the copied Music folder to the Sample songs and Random, so list contents and order are fixed.
 * OpenMain boots when needed, marks the normal tutorial as seen unless told not to, loads Main and
 * waits for the lister's input lock to clear. The lister's, bars' and panels' private fields are
 * read by reflection, and saved state is checked by decrypting the PlayerPrefs entries.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// Scene Main (song select) as the player reaches it from Title in normal mode, driven by keys.
/// </summary>
public class MainTests : GameTest
{
    /// <summary>
    /// Reassigned each time Main loads, since a scene load creates a new lister.
    /// </summary>
    MainMusicLister lister;

    public MainTests()
    {
        // 정적 상태는 게임을 새로 켠 것처럼
        Windows.ResetWindow();
        // A chained assignment that sets all three static flags to false. Otherwise a flag left
        // set by an earlier test would carry over.
        ArchiveBase.isShowArchivement = ShopBase.isShowShop = StoryTutorial.isShowTutorial = false;
        // 곡 목록은 샘플 세 곡과 랜덤만
        foreach (var folder in Directory.GetDirectories(Path.Combine(dataPath, "Music")))
            if (!Path.GetFileName(folder).StartsWith("Sample") && Path.GetFileName(folder) != "Random")
                Directory.Delete(folder, true);
    }

    void OpenMain(bool tutorialSeen = true)
    {
        // Boots only when not already at Title, so records a test set after its own Boot survive
        // into Main.
        if (SceneManager.GetActiveScene().name != "Title")
            Boot("Title");
        if (tutorialSeen)
            BundlePackage.user.IsTutorial(TUTORIAL.Normal);
        BundlePackage.user.isStoryMode = false;
        SceneManager.LoadScene("Main");
        RunUntil(() => SceneManager.GetActiveScene().name == "Main");
        lister = Object.FindObjectOfType<MainMusicLister>();
        if (tutorialSeen)
            RunUntil(() => !Field<bool>(typeof(MusicSelectRoot), lister, "isLockInput"));
    }

    void Press(params KeyCode[] keys)
    {
        foreach (var key in keys)
        {
            Input.TapKey(key);
            Run(0.2f);
        }
    }

    static T Field<T>(System.Type type, object target, string name) =>
        (T)type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);

    /// <summary>
    /// The song behind the bar currently marked as selected.
    /// </summary>
    MainMusicBundle Selected => Field<MainMusicBar>(typeof(MainMusicLister), lister, "selectBar").bundle;

    /// <summary>
    /// Root file names of the current category's bundles, in display order.
    /// </summary>
    string[] List => Field<MainMusicBundle[]>(typeof(MainMusicLister), lister, "categoryBundles").Select(b => b.rootFileName).ToArray();

    static string Saved(string key) => CryptManager.Decrypt(PlayerPrefs.GetString(key));

    /// <summary>
    /// Substring match, so a line only has to contain the text.
    /// </summary>
    static bool Printed(string text) => ScreenText.Lines.Any(l => l.Contains(text));

    [Fact]
    public void ListRestoresLastSongAndSortPanelAppliesSavesOrRestores()
    {
        Boot("Title");
        // Setting the last selection before opening Main makes the list start on Sample02 in
        // category All.
        BundlePackage.userRecord.lastSelected.musicName = "Sample02";
        BundlePackage.userRecord.lastSelected.category = NORMAL_CATEGORY.All;
        OpenMain();

        Assert.Equal("Sample02", Selected.rootFileName);
        // With the default sort, Random comes first and the samples follow by name.
        Assert.Equal(new[] { "Random", "Sample01", "Sample02", "Sample03" }, List);
        Press(KeyCode.DownArrow);
        Assert.Equal("Sample03", Selected.rootFileName);

        // BPM 정렬, Tab 으로 내림차순, Enter 로 적용
        Press(KeyCode.F4, KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.Tab, KeyCode.Return);
        Assert.Equal(SORTER.BPM_DOWN, BundlePackage.setting.sortType);
        // Random stays first under every sort. Only the samples are reordered by BPM.
        Assert.Equal(new[] { "Random", "Sample02", "Sample01", "Sample03" }, List);
        Assert.Contains("\"sortType\": " + (int)SORTER.BPM_DOWN, Saved("USER_SETTING"));
        Run(0.3f);
        Assert.False(Windows.isShowing);

        // 이름 정렬을 고르고 순서를 바꾼 뒤 Esc : 그대로
        Press(KeyCode.F4, KeyCode.UpArrow, KeyCode.Tab, KeyCode.Escape);
        Assert.Equal((SORTER.BPM_DOWN, false), (BundlePackage.setting.sortType, BundlePackage.setting.sortOrder));
        Assert.Equal(new[] { "Random", "Sample02", "Sample01", "Sample03" }, List);
    }

    [Fact]
    public void ScrollingWrapsPagesAndHeldKeyRepeats()
    {
        OpenMain();
        // With no last song recorded, selection starts on Random.
        Assert.True(Selected.isRandom);

        // Up from the first entry wraps to the last one.
        Press(KeyCode.UpArrow);
        Assert.Equal("Sample03", Selected.rootFileName);
        Press(KeyCode.PageUp);
        Assert.Equal("Sample02", Selected.rootFileName);

        // 누르고 있으면 0.4 초 뒤부터 반복 : 한 번 + 반복 세 번
        Input.PressKey(KeyCode.DownArrow);
        Run(0.55f);
        Input.ReleaseKey(KeyCode.DownArrow);
        Run(0.5f);
        Assert.Equal("Sample02", Selected.rootFileName);

        // 막대는 재활용돼도 위에서 아래로 목록 순서, 선택은 위에서 다섯 번째
        var bars = Field<MainMusicBar[]>(typeof(MainMusicLister), lister, "bars").OrderByDescending(b => b.rect.position.y).ToArray();
        var indexes = bars.Select(b => System.Array.IndexOf(List, b.bundle.rootFileName)).ToArray();
        // Each bar must show the entry after the one above it, wrapping modulo the list length.
        for (int i = 1; i < indexes.Length; i++)
            Assert.Equal((indexes[i - 1] + 1) % List.Length, indexes[i]);
        // The selected bar is always the fifth from the top (index 4).
        Assert.Same(Field<MainMusicBar>(typeof(MainMusicLister), lister, "selectBar"), bars[4]);
    }

    [Fact]
    public void InfoPanelAndBarShowHighScoreAndRank()
    {
        Boot("Title");
        var sample01 = BundlePackage.allBundles.First(b => b.rootFileName == "Sample01");
        sample01.ChangeMode(MODE.Messi);
        // A Pro record for Messi with 1234 points and 90.5% is made before entering Main, so the
        // info panel and bar read it back.
        BundlePackage.userRecord.OnRecord(new Lordetra.UserRecord.ScoreBase(RANK.Pro) { noteScore = { score = 1234, rate = 90.5f } }, sample01, true, false);
        OpenMain();
        // Down from Random selects Sample01.
        Press(KeyCode.DownArrow);

        // The score appears with a thousands separator.
        Assert.True(Printed("1,234"));
        Assert.True(Printed("90.5%"));
        var bar = Field<MainMusicBar>(typeof(MainMusicLister), lister, "selectBar");
        // The bar holds one rank display per mode, indexed by the MODE value.
        var rank = Field<MainRecordRank[]>(typeof(MainMusicBar), bar, "recordRanks")[(int)MODE.Messi];
        // The rank is checked through the sprite's name.
        Assert.Equal("Pro", Field<UnityEngine.UI.Image>(typeof(MainRecordRank), rank, "rankImage").sprite.name);
    }

    [Fact]
    public void CategoryKeysSkipEmptyCategories()
    {
        OpenMain();

        // Two category steps reach a category containing only Sample02.
        Press(KeyCode.RightBracket, KeyCode.RightBracket);
        Assert.Equal(new[] { "Sample02" }, List);
        // 왁타버스는 비어 있어 건너뛴다
        Press(KeyCode.RightBracket);
        Assert.Equal(NORMAL_CATEGORY.Remix, Field<NORMAL_CATEGORY>(typeof(MainMusicLister), lister, "currentCategory"));
        Assert.Equal(new[] { "Sample03" }, List);
        // 신규 : 서버의 마지막 패치 버전(1)의 곡들
        Press(KeyCode.RightBracket);
        Assert.Equal(NORMAL_CATEGORY.New, Field<NORMAL_CATEGORY>(typeof(MainMusicLister), lister, "currentCategory"));
        // Sorted before comparing, because only membership of the New category is checked.
        Assert.Equal(new[] { "Sample01", "Sample02", "Sample03" }, List.OrderBy(n => n));
    }

    [Fact]
    public void ArrowsChangeModeAndSpeedKeysSave()
    {
        OpenMain();
        // Moves from Random to Sample01, whose mode is then changed.
        Press(KeyCode.DownArrow);

        Press(KeyCode.RightArrow);
        Assert.Equal(MODE.Angel, Selected.Bundle.sheet.mode);
        // Two Rights and one Left are a net single step past Angel.
        Press(KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.LeftArrow);
        Assert.Equal(MODE.Wakgood, Selected.Bundle.sheet.mode);
        // 정보 패널의 레벨 칸
        var info = Object.FindObjectOfType<MainMusicInfo>();
        // The level panel switches on exactly nine toggles for this sheet.
        Assert.Equal(9, Field<UnityEngine.UI.Toggle[]>(typeof(MainMusicInfo), info, "levelToggles").Count(t => t.isOn));

        // The speed key works on song select too and saves at once.
        Press(KeyCode.Alpha2);
        Assert.Equal(2.1f, BundlePackage.user.UserSpeed);
        Assert.Contains("\"userSpeed\": 2.1", Saved("USER_INFO"));
    }

    [Fact]
    public void FavoriteKeyIsSavedAndUnlocksCategory()
    {
        OpenMain();
        // F8 on Sample01 marks it as a favorite and saves the record immediately.
        Press(KeyCode.DownArrow, KeyCode.F8);

        Assert.Contains("Sample01", Saved("USER_RECORD"));
        Assert.True(BundlePackage.userRecord.IsFavority("Sample01"));
        // LeftBracket moves to the favorites category, which now holds just Sample01.
        Press(KeyCode.LeftBracket);
        Assert.Equal(new[] { "Sample01" }, List);

        // 즐겨찾기에서 빼면 목록이 비어 전체로
        Press(KeyCode.F8);
        Assert.False(BundlePackage.userRecord.IsFavority("Sample01"));
        Assert.Equal(4, List.Length);
    }

    [Fact]
    public void RandomEntryPicksWithinLevelRangeAndRefusesNarrowRange()
    {
        Boot("Title");
        var played = BundlePackage.userRecord.playedRandomList;
        // The played-random list starts full at 20 entries. After a pick it is still 20 long with
        // the pick last, so the oldest entry is dropped: 20 + 1 − 1.
        played.AddRange(Enumerable.Range(0, 20).Select(i => "Old" + i));
        OpenMain();

        // 최소 1 → 9, 최대 15 → 12, 더 줄이면 거절
        Press(KeyCode.LeftShift);
        Press(Enumerable.Repeat(KeyCode.RightArrow, 8).ToArray());
        Press(KeyCode.DownArrow, KeyCode.LeftArrow, KeyCode.LeftArrow, KeyCode.LeftArrow, KeyCode.LeftArrow);
        Assert.Equal((9, 12), (BundlePackage.closet.RandomLevel.min, BundlePackage.closet.RandomLevel.max));
        Assert.True(Printed("레벨 구간은 3이하로 줄어들 수 없습니다."));

        // The first Return saves the range to the closet. The second Return starts a random song
        // within it.
        Press(KeyCode.Return);
        Assert.Contains("\"min\": 9", Saved("USER_CLOSET"));
        Press(KeyCode.Return);
        RunUntil(() => SceneManager.GetActiveScene().name == "Game");

        var sheet = BundlePackage.user.selectedBundle.sheet;
        Assert.InRange(sheet.level, 9, 12);
        Assert.Equal(20, played.Count);
        Assert.Equal(BundlePackage.user.selectedBundle.rootFileName, played.Last());
    }

    [Fact]
    public void ReturnLoadsSongAndGoesToGameSavingSelection()
    {
        OpenMain();
        // From Random, two Downs reach Sample02, one Right changes its mode and Return starts
        // loading.
        Press(KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.RightArrow, KeyCode.Return);
        // Right after Return the scene is still Main, because the song loads over later frames.
        Assert.Equal("Main", SceneManager.GetActiveScene().name);
        RunUntil(() => SceneManager.GetActiveScene().name == "Game");

        var bundle = BundlePackage.user.selectedBundle;
        Assert.Equal(("Sample02", MODE.Wakgood), (bundle.rootFileName, bundle.mode));
        Assert.NotNull(bundle.audioClip);
        Assert.True(Printed("100%"));
        var record = Saved("USER_RECORD");
        // The selection and a play count of 1 are saved to the record when the game starts.
        Assert.Contains("\"musicName\": \"Sample02\"", record);
        Assert.Contains("\"playCount\": 1", record);
    }

    [Fact]
    public void TutorialRunsOnceOpeningClosetAndEquipThenF1Replays()
    {
        OpenMain(tutorialSeen: false);
        var tutorial = Field<StoryTutorial>(typeof(MainMusicLister), lister, "normalTutorial");
        var closet = Field<ClosetManager>(typeof(MainMusicLister), lister, "closetManager");
        var equip = Field<EquipManager>(typeof(MainMusicLister), lister, "equipManager");
        RunUntil(() => tutorial.gameObject.activeSelf);
        // Index 0 is written to the tutorials list as soon as the tutorial shows. Carriage returns
        // are stripped so the match works with either line ending.
        Assert.Contains("\"tutorials\": [\n        0", Saved("USER_INFO").Replace("\r", ""));

        // 단계마다 0.3 초 (첫 단계 0.8 초) 뒤에 Enter
        void Next(int steps)
        {
            for (int i = 0; i < steps; i++)
            {
                Press(KeyCode.Return);
                Run(0.3f);
            }
        }
        // The first step waits longer before it accepts Enter, so a full second passes first.
        Run(1f);
        // The closet opens after two steps and closes after three more. The equip window then
        // opens and closes with the last three steps.
        Next(2);
        Assert.True(closet.gameObject.activeSelf);
        Next(3);
        Assert.False(closet.gameObject.activeSelf);
        Assert.True(equip.gameObject.activeSelf);
        Next(3);
        Assert.False(tutorial.gameObject.activeSelf);
        Assert.False(equip.gameObject.activeSelf);
        Assert.False(Windows.isShowing);

        // 다시 들어오면 튜토리얼 없이, F1 로 다시 보기
        SceneManager.LoadScene("Main");
        RunUntil(() => SceneManager.GetActiveScene().name == "Main");
        lister = Object.FindObjectOfType<MainMusicLister>();
        // After reentering, 2.5 s is given for the tutorial to appear if it were going to. It must
        // stay hidden because it was already seen.
        Run(2.5f);
        tutorial = Field<StoryTutorial>(typeof(MainMusicLister), lister, "normalTutorial");
        Assert.False(tutorial.gameObject.activeSelf);
        Press(KeyCode.F1);
        Assert.True(tutorial.gameObject.activeSelf);
    }

    [Fact]
    public void ClosetEquipsOwnedSkinRefusesUnownedAndSavesOnClose()
    {
        Boot("Title");
        // Only this skin is bought. The others in the row stay unowned.
        BundlePackage.user.BuyItem(SKIN_ID.LILPA, true);
        OpenMain();

        // 스킨 줄 (마지막 줄, 첫 줄에서 위로) : 랜덤, 기본, 아이네(미보유), 징버거(미보유), 릴파
        Press(KeyCode.LeftControl);
        Run(0.3f);
        Press(KeyCode.UpArrow, KeyCode.RightArrow, KeyCode.Return);
        Assert.Equal(SKIN_ID.DEFAULT, BundlePackage.closet.skinID);
        // Moving on and pressing Return ends with the owned skin equipped, and the preview shows
        // it too.
        Press(KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.Return);
        Assert.Equal(SKIN_ID.LILPA, BundlePackage.closet.skinID);
        Assert.Equal(SKIN_ID.LILPA, Object.FindObjectOfType<GearPreview>().currentSkinID);

        // Closing the closet with Ctrl is what saves the skin to USER_CLOSET.
        Press(KeyCode.LeftControl);
        Run(0.5f);
        Assert.Contains("\"skinID\": " + (int)SKIN_ID.LILPA, Saved("USER_CLOSET"));
        Assert.False(Windows.isShowing);
    }

    [Fact]
    public void ClosetOptionRowStepsSavedValueAndStopsAtTheEnd()
    {
        OpenMain();
        Press(KeyCode.LeftControl);
        Run(0.3f);
        var closet = Field<ClosetManager>(typeof(MainMusicLister), lister, "closetManager");
        // buttons is declared on MenuWindow. Index 1 is the second row.
        var row = Field<UIButton[]>(typeof(MenuWindow), closet, "buttons")[1];
        string Text() => Field<TMPro.TMP_Text>(typeof(ClosetOptionManager), row, "optionText").text;
        bool RightArrow() => Field<UnityEngine.UI.Image>(typeof(ClosetOptionManager), row, "rightArrow").enabled;

        // 둘째 줄은 패턴 : OFF, 미러, 랜덤
        Press(KeyCode.DownArrow, KeyCode.RightArrow);
        // The right arrow is still shown at Mirror, because Random follows it.
        Assert.Equal((PATTERN.MIRROR, "미러", true), (BundlePackage.closet.pattern, Text(), RightArrow()));
        // Two more Rights leave the pattern on Random, the last value, so the extra press does
        // nothing and the right arrow hides.
        Press(KeyCode.RightArrow, KeyCode.RightArrow);
        Assert.Equal((PATTERN.RANDOM, "랜덤", false), (BundlePackage.closet.pattern, Text(), RightArrow()));

        Press(KeyCode.LeftControl);
        Run(0.5f);
        Assert.Contains("\"pattern\": " + (int)PATTERN.RANDOM, Saved("USER_CLOSET"));
    }

    [Fact]
    public void EquipTakesAtMostThreeCardsAndModeToggles()
    {
        OpenMain();
        Press(KeyCode.Space);
        Run(0.3f);
        // Four cards are selected in a row. The fourth is refused with the at-most-three message.
        Press(KeyCode.Return, KeyCode.RightArrow, KeyCode.Return, KeyCode.RightArrow, KeyCode.Return, KeyCode.RightArrow, KeyCode.Return);

        Assert.Equal(3, BundlePackage.closet.jenihunCard.Count);
        Assert.True(Printed("최대 3장까지만 선택할 수 있습니다."));
        // 위 줄은 모드 버튼 : 네 번째 열은 민수
        Press(KeyCode.UpArrow, KeyCode.Return);
        Assert.True(BundlePackage.closet.IsApplyMode(MODE.Minsu));

        Press(KeyCode.Space);
        Run(0.5f);
        // Only the fourth entry, Minsu, is true in the saved array.
        Assert.Contains("\"isApplyCardModes\": [\n        false,\n        false,\n        false,\n        true", Saved("USER_CLOSET").Replace("\r", ""));
        Assert.False(Windows.isShowing);
    }

    [Fact]
    public void IconWindowEquipsOwnedIconOnly()
    {
        Boot("Title");
        BundlePackage.user.BuyItem(ICON_ID.INE, true);
        OpenMain();

        // F11 opens the icon window. Right then Return equips the owned icon, and the next Right
        // then Return leaves it in place.
        Press(KeyCode.F11, KeyCode.RightArrow, KeyCode.Return);
        Assert.Equal(ICON_ID.INE, BundlePackage.closet.iconID);
        Press(KeyCode.RightArrow, KeyCode.Return);
        Assert.Equal(ICON_ID.INE, BundlePackage.closet.iconID);
        Assert.Contains("\"iconID\": " + (int)ICON_ID.INE, Saved("USER_CLOSET"));

        Press(KeyCode.Escape);
        Run(0.3f);
        Assert.False(Windows.isShowing);
    }

    [Fact]
    public void F2OpensOriginalVideoAndF9LoadsArchivement()
    {
        OpenMain();
        // Down selects Sample01. F2 asks about the original video, and Return confirms and opens
        // its url.
        Press(KeyCode.DownArrow, KeyCode.F2);
        Run(0.2f);
        Press(KeyCode.Return);
        Assert.True(Printed("[OpenURL] https://www.youtube.com/watch?v=sample01"));

        Run(0.2f);
        // F9 loads the achievement scene additively, logged as a Scene+ line.
        Press(KeyCode.F9);
        Assert.True(ArchiveBase.isShowArchivement);
        Assert.True(Printed("[Scene+] Archivement"));
    }
}
