/*
 * Tests for the achievement bundle and the Archivement and Shop scenes, run through the GameTest
 * harness. Each test boots, then raises progress with OnCheck or with recorded scores. It asserts
 * levels, progress and stone counts both in memory and in the encrypted USER_ARCHIVEMENT save. The
 * scene tests open a scene over an empty one, press keys with a short run after each, and read
 * panel children by name. Messages are checked through ScreenText.Lines.
 */
using System.Linq;
using Lordetra.Archive;
using Lordetra.UserRecord;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class ArchiveShopTests : GameTest
{
    /// <summary>
    /// Returns the live entry in the shared BundlePackage.archivement, so the assertions see
    /// progress as soon as OnCheck has run.
    /// </summary>
    static ArchiveData Data(ARCHIVEMENT id) => BundlePackage.archivement.archiveDatas.First(d => d.id == id);

    /// <summary>
    /// Reads the stored value rather than memory: it decrypts the USER_ARCHIVEMENT PlayerPrefs
    /// string and parses it as Archivement JSON. An assertion on it proves the stone count was
    /// written, not only changed.
    /// </summary>
    static int SavedStone() => JsonUtility.FromJson<Archivement>(CryptManager.Decrypt(PlayerPrefs.GetString("USER_ARCHIVEMENT"))).GamramStone;

    // Main 대신 빈 씬 위에 Main 처럼 깃발을 세우고 추가로 연다 (MainMusicLister F9/F10)
    void OpenOverMain(string scene)
    {
        // A builder that adds nothing yields an empty scene, so later FindObjectsOfType calls find
        // only the objects of the scene opened on top of it.
        SceneManager.RegisterBuilder("Blank", () => { });
        SceneManager.LoadScene("Blank");
        Run(0.1f);
        // The show flag is set before the load. The closing checks later expect the scene to have
        // cleared it again.
        if (scene == "Shop") ShopBase.isShowShop = true;
        else ArchiveBase.isShowArchivement = true;
        SceneManager.LoadSceneAsync(scene, LoadSceneMode.Additive);
        // One second lets the additive load finish and the scene start up before the first key
        // press.
        Run(1f);
    }

    void Press(KeyCode key)
    {
        // Each tap gets 0.3 s of frames, so an assertion right after Press sees the reaction to
        // the key.
        Input.TapKey(key);
        Run(0.3f);
    }

    static GameObject Child(Component c, string name) => c.transform.Find(name).gameObject;

    /// <summary>
    /// Reads a TextMeshPro component, so the named child must carry TMP_Text, not UI Text.
    /// </summary>
    static string Text(Component c, string name) => Child(c, name).GetComponent<TMPro.TMP_Text>().text;

    [Fact]
    public void CountedAchievementLevelsUpWithRewardAndStreakResets()
    {
        Boot();
        var archivement = BundlePackage.archivement;

        // Nine checks leave level 0 with progress 9 and no stones. The tenth reaches Lv.1, pays
        // 100 and writes it to the save.
        for (int i = 0; i < 9; i++) archivement.OnCheck(ARCHIVEMENT.Thats_It, false);
        Assert.Equal((0, 9, 0), (Data(ARCHIVEMENT.Thats_It).currentLevel, Data(ARCHIVEMENT.Thats_It).progress, archivement.GamramStone));
        archivement.OnCheck(ARCHIVEMENT.Thats_It, false);
        Assert.Equal((1, 100), (Data(ARCHIVEMENT.Thats_It).currentLevel, archivement.GamramStone));
        Assert.Equal(100, SavedStone());

        // 같은 곡 연속 클리어 : 다른 곡이면 1부터 다시
        archivement.OnCheck(ARCHIVEMENT.SuperRepeat, false);
        archivement.OnCheck(ARCHIVEMENT.SuperRepeat, false);
        // Two repeats and then a reset leave progress at 1, not 0. Two more checks then reach
        // Lv.1, and its reward brings the total from 100 to 200.
        archivement.OnResetArchive(ARCHIVEMENT.SuperRepeat);
        Assert.Equal(1, Data(ARCHIVEMENT.SuperRepeat).progress);
        archivement.OnCheck(ARCHIVEMENT.SuperRepeat, false);
        archivement.OnCheck(ARCHIVEMENT.SuperRepeat, false);
        Assert.Equal((1, 200), (Data(ARCHIVEMENT.SuperRepeat).currentLevel, archivement.GamramStone));

        // With 200 held, a cost of 200 counts as enough and 201 is refused. Spending 150 leaves 50
        // in the save.
        Assert.True(archivement.isEnoughStone(200));
        Assert.False(archivement.UseStone(201));
        Assert.True(archivement.UseStone(150));
        Assert.Equal(50, SavedStone());
    }

    [Fact]
    public void RecordBasedAchievementsAreCheckedFromTheRecordAtBoot()
    {
        Boot();
        var record = BundlePackage.userRecord;
        // Three non-random songs, each recorded in both plain and plus play, give six records of
        // 350000 points each.
        foreach (var bundle in BundlePackage.allBundles.Where(b => !b.isRandom).Take(3))
            foreach (var plus in new[] { false, true })
                record.OnRecord(new ScoreBase(RANK.Hacker) { noteScore = { score = 350000, rate = 98f } }, bundle, true, plus);

        // 부팅할 때 기록으로 다시 확인 : 총 점수 210만 = 포인트 부자 Lv.2 (100 + 200)
        var archive = ScriptableObject.CreateInstance<ArchivementBundle>();
        // A fresh bundle loaded from the same key re-derives the record-based progress instead of
        // relying on the live instance.
        archive.Init("USER_ARCHIVEMENT", "Archivement.lordetra");
        var datas = archive.value.archiveDatas;
        Assert.Equal((2, 2100000), (datas.First(d => d.id == ARCHIVEMENT.PointRich).currentLevel, datas.First(d => d.id == ARCHIVEMENT.PointRich).progress));
        // 3 equals the number of songs and 6 the number of records. PerfectPlay stays at 0 with
        // every rate at 98.
        Assert.Equal(new[] { 3, 3, 6, 6, 0 }, new[] { ARCHIVEMENT.WJPlayer, ARCHIVEMENT.RhythmGhost, ARCHIVEMENT.WJStreamer, ARCHIVEMENT.RankCollector, ARCHIVEMENT.PerfectPlay }
            .Select(id => datas.First(d => d.id == id).progress));
        Assert.Equal(300, archive.value.GamramStone);
        // The re-check at load also writes the new stone total to the save.
        Assert.Equal(300, SavedStone());
    }

    [Theory]
    [InlineData(90.5f, 1)]
    [InlineData(9f, 0)]
    public void OhMyEyeMatchesTheRateWithinOnePercent(float rate, int level)
    {
        Boot();
        // OnCheck takes the rate from Judgement.result, so the result is set before the check.
        // 90.5 gives Lv.1 and 9 gives nothing.
        Judgement.result = new ScoreBase(RANK.Noob) { noteScore = { rate = rate } };
        BundlePackage.archivement.OnCheck(ARCHIVEMENT.OhMyEye, false);
        Assert.Equal(level, Data(ARCHIVEMENT.OhMyEye).currentLevel);
    }

    [Fact]
    public void ScoreComparisonsFollowTheScore()
    {
        ScoreBase Score(int score) => new ScoreBase { noteScore = { score = score } };
        // Comparison uses the score alone: > is strict and >= includes equality.
        Assert.Equal((false, true, true, false), (Score(5) > Score(5), Score(5) >= Score(5), Score(6) > Score(5), Score(4) >= Score(5)));
    }

    [Fact]
    public void ArchivementListShowsEachAchievementMovesAndClosesOnEscape()
    {
        Boot();
        // Twelve full combos pass Lv.1 at ten, which pays 100. So the panel shows 12 / 30 toward
        // the next reward of 200, and the manager shows 100 stones.
        for (int i = 0; i < 12; i++) BundlePackage.archivement.OnCheck(ARCHIVEMENT.Thats_It, false);
        OpenOverMain("Archivement");
        // Ordering by sibling index makes panel i match enum value i, which is why the full-combo
        // panel is indexed by (int)ARCHIVEMENT.Thats_It.
        var panels = Object.FindObjectsOfType<ArchivementPanel>().OrderBy(p => p.transform.GetSiblingIndex()).ToArray();
        // Single requires exactly one panel with its outline active, so two highlighted panels
        // also fail the test.
        ArchivementPanel Selected() => panels.Single(p => Child(p, "outline").activeSelf);

        Assert.Equal(25, panels.Length);
        Assert.Equal(("99맥스 <size=80%>Lv.1</size>", "99%이상의 정확도 5개 획득", "0 / 5", "50"),
            (Text(panels[0], "titleText"), Text(panels[0], "descriptionText"), Text(panels[0], "progressText"), Text(panels[0], "rewardText")));
        var fullCombo = panels[(int)ARCHIVEMENT.Thats_It];
        Assert.Equal(("풀 콤보 30회 달성", "12 / 30", "200", "Pro"),
            (Text(fullCombo, "descriptionText"), Text(fullCombo, "progressText"), Text(fullCombo, "rewardText"), Child(fullCombo, "frameImage").GetComponent<UnityEngine.UI.Image>().sprite.name));
        Assert.Equal("100", Text(Object.FindObjectOfType<ArchiveManager>(), "rewardText"));
        Assert.Equal(panels[0], Selected());
        Press(KeyCode.DownArrow);
        Assert.Equal(panels[1], Selected());
        Press(KeyCode.UpArrow);
        // Two Up presses from panel 1 wrap past the first panel to the last one, index 24.
        Press(KeyCode.UpArrow);
        Assert.Equal(panels[24], Selected());

        // Escape plus half a second removes every ArchiveBase and clears both the scene flag and
        // the window flag.
        Press(KeyCode.Escape);
        Run(0.5f);
        Assert.Empty(Object.FindObjectsOfType<ArchiveBase>());
        Assert.False(ArchiveBase.isShowArchivement);
        Assert.False(Windows.isShowing);
    }

    [Fact]
    public void ShopBuysAfterConfirmAndRefusesOwnedAndShort()
    {
        Boot();
        // 풀 콤보 10회 : 감람석 100
        for (int i = 0; i < 10; i++) BundlePackage.archivement.OnCheck(ARCHIVEMENT.Thats_It, false);
        OpenOverMain("Shop");

        // 첫 방문에만 안내
        Assert.True(StoryTutorial.isShowTutorial);
        // One second lets the first-visit tutorial finish appearing before Return closes it.
        Run(1f);
        Press(KeyCode.Return);
        Assert.False(StoryTutorial.isShowTutorial);

        // → → 아이콘, 아니오면 그대로
        Press(KeyCode.RightArrow);
        Press(KeyCode.RightArrow);
        // Return on the icon opens a confirm popup showing name and price. Escape answers no, and
        // nothing is bought.
        Press(KeyCode.Return);
        Assert.True(Popup.Instance.IsShowing);
        Assert.Contains("아이네 아이콘 / 감람석 100개로 구매할까요?", ScreenText.Lines);
        Press(KeyCode.Escape);
        Assert.False(BundlePackage.user.IsHaveItem(ICON_ID.INE));

        // The first Return opens the popup again and the second confirms. The 100 stones drop to 0
        // in memory and in the save.
        Press(KeyCode.Return);
        Press(KeyCode.Return);
        Assert.True(BundlePackage.user.IsHaveItem(ICON_ID.INE));
        Assert.Equal(0, BundlePackage.archivement.GamramStone);
        Assert.Equal(0, SavedStone());
        Assert.True(BundlePackage.closet.EquipItem(ICON_ID.INE));
        var item = Object.FindObjectsOfType<ShopItemIcon>().Single(i => i.ID == ICON_ID.INE);
        // The sellImage child marks the item as owned once bought.
        Assert.True(Child(item, "sellImage").activeSelf);

        // An owned item gives an already-owned message instead of a popup. The item below costs
        // more than the 0 stones left, so a shortage message appears and nothing is bought.
        Press(KeyCode.Return);
        Assert.Equal("이미 보유한 아이템입니다.", ScreenText.Lines.Last());
        Press(KeyCode.DownArrow);
        Press(KeyCode.Return);
        Assert.Equal("감람석이 부족합니다.", ScreenText.Lines.Last());
        Assert.False(BundlePackage.user.IsHaveItem(ICON_ID.JINGBURGER));

        Press(KeyCode.Escape);
        Run(0.5f);
        Assert.Empty(Object.FindObjectsOfType<ShopBase>());
        Assert.False(ShopBase.isShowShop || Windows.isShowing);

        // Reopening the shop directly, without the blank scene, shows the tutorial stays off, so
        // the seen state outlives the scene.
        ShopBase.isShowShop = true;
        SceneManager.LoadSceneAsync("Shop", LoadSceneMode.Additive);
        Run(2f);
        Assert.False(StoryTutorial.isShowTutorial);
    }
}
