/*
 * Drives story mode end to end through the real scenes. Each test boots the game and creates a
 * story save, either through BundlePackage.story or from the title screen. It then loads
 * StoryMain, StoryGame or SelectCard and advances frames, tapping keys until on-screen text, the
 * active scene or save fields reach the expected state. StartStory and PlayStage both edit the
 * save after NewSaveFile, so their changes land on the new save that the scenes then read. Text
 * checks go through Shown, which searches ScreenText.Lines under its lock.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Random = UnityEngine.Random;

public class StoryTests : GameTest
{
    static StoryBundle Story => BundlePackage.story;
    /// <summary>
    /// Evaluated on every access, so it reflects whatever BundlePackage.story.value holds now,
    /// including the object created by the latest NewSaveFile.
    /// </summary>
    static StorySaveData Save => BundlePackage.story.value;
    static string Scene => SceneManager.GetActiveScene().name;

    static bool Shown(string text)
    {
        // Locks the list object itself before searching, so the check is serialized with any
        // writer that locks the same list.
        lock (ScreenText.Lines) return ScreenText.Lines.Contains(text);
    }

    // 새 스토리를 만들어 StoryMain 으로 (setup 으로 진행 상태를 바꿈)
    void StartStory(STORY_DIFFICULT difficult, Action<StorySaveData> setup = null)
    {
        Boot();
        Story.NewSaveFile(difficult);
        // setup runs after NewSaveFile and before the scene loads, so StoryMain starts from the
        // edited level, hp and music state.
        setup?.Invoke(Save);
        BundlePackage.user.isStoryMode = true;
        SceneManager.LoadScene("StoryMain");
    }

    // 0.25 초마다 key 를 누르며 (대화 넘기기, 튜토리얼, 팝업) 조건까지
    void PressUntil(KeyCode key, Func<bool> condition, float seconds = 40)
    {
        RunUntil(() =>
        {
            // The condition is tested before any tap, so no extra key is sent once it already
            // holds.
            if (condition())
                return true;
            // One tap every 15 frames; at 60 frames per second that is the 0.25 s of the comment,
            // leaving each tap time to take effect.
            if (Time.frameCount % 15 == 0)
                Input.TapKey(key);
            return false;
        }, seconds);
    }

    [Theory]
    [InlineData(STORY_DIFFICULT.Easy, 350)]
    [InlineData(STORY_DIFFICULT.Hard, 300)]
    [InlineData(STORY_DIFFICULT.Trials, 250)]
    [InlineData(STORY_DIFFICULT.Hell, 50)]
    public void NewSaveHasSixStagesWithEveryModeTheLevelsNeed(STORY_DIFFICULT difficult, int hp)
    {
        Boot();
        Story.NewSaveFile(difficult);

        // A fresh save sits before the first level (storyLevel -1), with hp equal to maxHp and the
        // story-data flag set.
        Assert.Equal((-1, hp, hp, true), (Save.storyLevel, Save.hp, Save.maxHp, Save.isStoryData));
        // Only Easy starts with cards, Tree then Snail in that order; every other difficulty
        // starts empty.
        Assert.Equal(difficult == STORY_DIFFICULT.Easy ? new[] { CARD.Tree, CARD.Snail } : new CARD[0], Save.haveCards.Select(c => c.id));
        // Distinct then the filtered Count gives 4 only if the first four stages use four
        // different categories, all below ISEDOL.
        Assert.Equal(4, Save.stages.Take(4).Select(s => s.category).Distinct().Count(s => s < STORY_CATEGORY.ISEDOL));
        Assert.Equal((STORY_CATEGORY.ISEDOL, STORY_CATEGORY.WAKGOOD), (Save.stages[4].category, Save.stages[5].category));
        if (difficult >= STORY_DIFFICULT.Trials)
            Assert.Equal("Rewind", Save.stages[4].readyList[0]);
        if (difficult == STORY_DIFFICULT.Hell)
            Assert.Equal("Only You", Save.stages[5].readyList[0]);

        // 레벨마다 그 곡에 그 모드의 채보가 있다 (13, 14 는 건너뜀)
        var modes = Story.GetModes(difficult);
        // Level maps to stage level / 3 and song level % 3, e.g. level 7 -> stages[2].readyList[1]
        // and level 15 -> stages[5].readyList[0].
        foreach (int level in Enumerable.Range(0, 13).Append(15))
        {
            var name = Save.stages[level / 3].readyList[level % 3];
            // Single throws unless exactly one bundle has that root file name, so every listed
            // song must exist once.
            var bundle = BundlePackage.allBundles.Single(b => b.rootFileName == name);
            Assert.True(bundle.IsContains(modes[level].Item1), $"{name} {modes[level].Item1}");
        }
    }

    [Fact]
    public void NewStoryFromTitlePlaysIntroAndInviteThenBriefingTabAndReturnPlay()
    {
        // 내보낸 CSV 의 빈 줄은 건너뜀
        GameAssets.story.storys = GameAssets.story.storys
            .Select(t => t.name == "intro" ? new TextAsset(t.text.Replace("\n,", "\n\n,")) { name = t.name } : t).ToArray();
        // Replacing "\n," with "\n\n," puts an empty line before each line starting with a comma;
        // Boot comes after so the game sees the edited intro.
        Boot();
        UnityEngine.Object.FindObjectOfType<TitleManager>().PlayStoryNew((int)STORY_DIFFICULT.Easy);
        RunUntil(() => Scene == "StoryMain");

        var member = MemberConvert.ToKorea(Save.stages[0].category);
        // Space advances the intro until the level header shows level 0 as "Level 1" with the
        // first member and the Easy label.
        PressUntil(KeyCode.Space, () => Shown($"Level 1 - {member} (쉬움)"));
        Assert.True(Shown("멤버들을 다시 찾아오자.") && Shown($"{member} 차례다.") && Shown("NEXT STAGE") && Shown("350/350"));
        // Having read the story leaves the save at level 0, isReadStory set and
        // MUSIC_STATE.Challenge.
        Assert.Equal((0, true, MUSIC_STATE.Challenge), (Save.storyLevel, Save.isReadStory, Save.musicState));

        // 튜토리얼 두 장을 넘기고, Tab 으로 카드 목록, Return 으로 시작
        RunUntil(() => UnityEngine.Object.FindObjectOfType<StoryTutorial>() != null);
        // Return pages through the tutorial until its object no longer exists.
        PressUntil(KeyCode.Return, () => UnityEngine.Object.FindObjectOfType<StoryTutorial>() == null);
        Run(0.5f);
        // Tab is pressed, held 0.2 s and released; by then both Easy starting cards' names must
        // have been shown.
        Input.PressKey(KeyCode.Tab);
        Run(0.2f);
        Input.ReleaseKey(KeyCode.Tab);
        Assert.True(Shown("참나무") && Shown("깜찍이"));
        Input.TapKey(KeyCode.Return);
        RunUntil(() => Scene == "StoryGame");
        // Starting plays stages[0].readyList[0] in MODE.Messi and leaves the Story_Entry tutorial
        // reported as true.
        Assert.Equal(Save.stages[0].readyList[0], BundlePackage.user.selectedBundle.rootFileName);
        Assert.Equal(MODE.Messi, BundlePackage.user.selectedBundle.sheet.mode);
        Assert.True(BundlePackage.user.IsTutorial(TUTORIAL.Story_Entry));
    }

    [Fact]
    public void WinAtABossClearsTheMemberAndInvitesTheNextStageOneModeLowerWithSubscribe()
    {
        // Level 2 with Clear is the state after the third song of stage 0; a Subscribe card is
        // added to the save.
        StartStory(STORY_DIFFICULT.Normal, save =>
        {
            (save.storyLevel, save.isReadStory, save.musicState) = (2, true, MUSIC_STATE.Clear);
            save.haveCards.Add(new HaveCard(BundlePackage.resourceBundle.GetCard(CARD.Subscribe, 1)));
        });

        var next = MemberConvert.ToKorea(Save.stages[1].category);
        // The win moves to level 3, the first song of stages[1], whose header reads Level 4 (level
        // + 1).
        PressUntil(KeyCode.Space, () => Shown($"Level 4 - {next} (보통)"));
        Assert.True(Shown("졌다... 같이 가자.") && Shown($"{next} 차례다."));
        Assert.Equal((3, true, MUSIC_STATE.Challenge), (Save.storyLevel, Save.isReadStory, Save.musicState));
        Assert.Equal(MODE.Messi, BundlePackage.allBundles.Single(b => b.rootFileName == Save.stages[1].readyList[0]).sheet.mode);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void AfterADefeatTheStageComesBackAtTheFailHpWithTheOfferToLowerTheMode(bool accept)
    {
        StartStory(STORY_DIFFICULT.Normal, save =>
            (save.storyLevel, save.isReadStory, save.isBeforeFail, save.musicState, save.hp, save.failHp) = (1, true, true, MUSIC_STATE.Fail, 10, 200));

        // The setup puts level 1 after a failure, with 10 hp and failHp 200.
        PressUntil(KeyCode.Space, () => Shown("알잘딱 / 난이도를 한 단계 내릴까요?"));
        // On return hp is restored from failHp (10 -> 200) and the level stays 1.
        Assert.Equal((1, 200, 200), (Save.storyLevel, Save.hp, Save.failHp));
        Run(0.5f);
        Input.TapKey(accept ? KeyCode.Return : KeyCode.Escape);
        Run(0.5f);

        var bundle = BundlePackage.allBundles.Single(b => b.rootFileName == Save.stages[0].readyList[1]);
        // Accepting counts one drop and puts the level's song (1 % 3 -> readyList[1]) in Messi;
        // declining keeps count 0 and Angel.
        Assert.Equal(accept ? (1, MODE.Messi) : (0, MODE.Angel), (Save.downLevelCount, bundle.sheet.mode));
        Assert.Equal(accept, Shown("난이도가 한 단계 내려갔습니다."));
    }

    [Fact]
    public void HellSkipsToEachMembersBossAndHeldEscapeSkipsTheIntro()
    {
        StartStory(STORY_DIFFICULT.Hell);
        RunUntil(() => Shown("이세계 아이돌이 사라졌다!"));
        // Escape is held from the first intro line; the later intro line must never appear before
        // level 0 is reached within 3 s.
        Input.PressKey(KeyCode.Escape);
        RunUntil(() => Save.storyLevel == 0, 3);
        Input.ReleaseKey(KeyCode.Escape);
        Assert.False(Shown("멤버들을 다시 찾아오자."));

        var member = MemberConvert.ToKorea(Save.stages[0].category);
        PressUntil(KeyCode.Space, () => Shown($"BOSS 1 - {member} (악몽)"));
        // Hell plays the boss song straight away: the header reads BOSS 1 and storyLevel is 2, the
        // last level of stage 0.
        Assert.Equal(2, Save.storyLevel);
        RunUntil(() => Shown("악몽의 보스!"));
    }

    [Fact]
    public void FinalWinRollsCreditsToTheHiddenStageWhoseWinEndsTheStory()
    {
        // Easy at level 12, won with 1 hp left.
        StartStory(STORY_DIFFICULT.Easy, save => (save.storyLevel, save.isReadStory, save.musicState, save.hp) = (12, true, MUSIC_STATE.Clear, 1));

        PressUntil(KeyCode.Return, () => Shown("NEXT STAGE?"));
        // The win jumps to level 15, refills hp to 350 and counts one Easy clear in the user
        // record.
        Assert.Equal((15, 350, 1), (Save.storyLevel, Save.hp, BundlePackage.userRecord.storyClearCount[(int)STORY_DIFFICULT.Easy]));
        PressUntil(KeyCode.Space, () => Shown("Level ??? (쉬움)"));
        Assert.True(Shown("마지막 상대는 나다."));

        // 히든 스테이지 승리
        Save.musicState = MUSIC_STATE.Clear;
        SceneManager.LoadScene("StoryMain");
        PressUntil(KeyCode.Space, () => Scene == "FinalEnd");
        Assert.True(Shown("모두 돌아왔다."));
        // The ended story clears the story-data flag, and FinalEnd then returns to Title.
        Assert.False(Save.isStoryData);
        RunUntil(() => Scene == "Title");
    }

    [Fact]
    public void CardPickAddsTheCardSavesAndUnloads()
    {
        Boot();
        Story.NewSaveFile(STORY_DIFFICULT.Normal);
        Save.storyLevel = 0;
        // 처음 보이는 카드가 가질 수 있는 카드인 씨앗
        int seed = Enumerable.Range(0, 100).First(s =>
        {
            Random.InitState(s);
            return BundlePackage.resourceBundle.GetCardGacha()[0].type == CARD_TYPE.Passive1;
        });
        Random.InitState(seed);
        var card = BundlePackage.resourceBundle.GetCardGacha()[0];
        // The seed is set again so SelectCard draws the same first card that was just read.
        Random.InitState(seed);

        bool isEnd = false;
        CardSelector.onEndSelect += () => isEnd = true;
        SceneManager.LoadSceneAsync("SelectCard", LoadSceneMode.Additive);
        // Return is tapped until onEndSelect fires.
        PressUntil(KeyCode.Return, () => isEnd);
        Run(0.1f);

        Assert.True(Shown(card.name));
        Assert.Equal(card.id, Save.haveCards.Single().id);
        // The card name must appear in the decrypted USER_STORY pref, so the pick was saved.
        Assert.Contains(card.name, CryptManager.Decrypt(PlayerPrefs.GetString("USER_STORY")));
        // The additively loaded SelectCard is gone, and the active scene is Title.
        Assert.Null(UnityEngine.Object.FindObjectOfType<CardSelector>());
        Assert.Equal("Title", Scene);
    }

    // 한 판 : stage 0 을 member 로 바꿔 level 의 곡 (메시) 을, 누르지 않는 노트 (ms) 로
    void PlayStage(STORY_DIFFICULT difficult, STORY_CATEGORY member, int level, int hp, params int[] notes)
    {
        Boot();
        Story.NewSaveFile(difficult);
        // Stage 0 is replaced with three fixed songs, so level % 3 picks INE_1, INE_2 or INE_3 on
        // any difficulty.
        Save.stages[0] = new Stage(member, "INE_1", "INE_2", "INE_3");
        (Save.storyLevel, Save.isReadStory, Save.hp, Save.failHp) = (level, true, hp, hp);
        BundlePackage.user.isStoryMode = true;
        var bundle = BundlePackage.allBundles.First(b => b.rootFileName == Save.stages[0].readyList[level % 3]);
        bundle.ChangeMode(MODE.Messi);
        BundlePackage.user.selectedBundle = bundle;
        bool loaded = false;
        bundle.UpdateMusic(() => loaded = true);
        // The notes are swapped only after the music load callback has fired.
        RunUntil(() => loaded);
        // Each time becomes one single note on lane 0 with head and tail at that millisecond.
        bundle.sheet.notes = notes.Select(ms => new NoteData { type = NOTE.Single, index = 0, headMilliSec = ms, tailMilliSec = ms }).ToArray();
        SceneManager.LoadScene("StoryGame");
    }

    [Fact]
    public void BossStageWinKeepsHpUsesItemsAndGoesThroughResultAndCardPickToTheNextStage()
    {
        // Easy boss level 2 with 300 hp and notes at 4, 4.5 and 6 s, none pressed.
        PlayStage(STORY_DIFFICULT.Easy, STORY_CATEGORY.INE, 2, 300, 4000, 4500, 6000);
        Save.haveCards.Add(new HaveCard(BundlePackage.resourceBundle.GetCard(CARD.Subscribe, 1)));

        // 아이네 : 체력 절반, 참나무 : 5 초 동안 피해를 막음
        RunUntil(() => Scene == "Result", 30);
        Assert.True(Shown("현재 체력 절반 감소!!") && Shown("참나무"));
        // The boss skill halves hp (300 -> 150); with the Tree card the three misses cost nothing
        // more.
        Assert.Equal(150, Save.hp);
        // Subscribe, added at the start, is no longer in the list afterwards.
        Assert.Equal(new[] { CARD.Tree, CARD.Snail }, Save.haveCards.Select(c => c.id));

        PressUntil(KeyCode.Return, () => Scene == "StoryMain");
        // ScreenText logs SelectCard being added and removed on the way to StoryMain.
        Assert.True(Shown("3번째 승리!") && Shown("[Scene+] SelectCard") && Shown("[Scene-] SelectCard"));
        PressUntil(KeyCode.Space, () => Shown("NEXT STAGE"));
        Assert.Equal(3, Save.storyLevel);
    }

    [Theory]
    [InlineData(STORY_CATEGORY.JINGBURGER, "모든 스킬 효과 제거!!", 270)]
    [InlineData(STORY_CATEGORY.GOSEGU, "노트의 속도가 줄어든다!!", 300)]
    [InlineData(STORY_CATEGORY.VIICHAN, "노트 판정 범위 30% 감소!!", 300)]
    [InlineData(STORY_CATEGORY.LILPA, null, 300)]
    public void BossSkillsAtTheThirdSong(STORY_CATEGORY boss, string popup, int hp)
    {
        PlayStage(STORY_DIFFICULT.Easy, boss, 2, 300, 4000, 4500, 6000);
        float speed = BundlePackage.user.UserSpeed;
        bool slowed = false, muted = false;
        RunUntil(() =>
        {
            // OR-ing each frame keeps a change that was only seen briefly.
            slowed |= BundlePackage.user.UserSpeed != speed;
            muted |= DirectWav.isMute;
            return Scene == "Result";
        }, 30);

        // 징버거는 카드를 막아 참나무 없이 세 번 맞음, 고세구의 배속은 끝나면 돌아옴, 릴파는 소리를 끔
        Assert.True(popup == null || Shown(popup));
        // 270 for JINGBURGER is three misses at 10 each with no card (300 -> 270); the other rows
        // keep 300.
        Assert.Equal(hp, Save.hp);
        Assert.Equal((boss == STORY_CATEGORY.GOSEGU, boss == STORY_CATEGORY.LILPA), (slowed, muted));
        Assert.Equal(speed, BundlePackage.user.UserSpeed);
    }

    [Theory]
    [InlineData(STORY_DIFFICULT.Normal, "StoryMain")]
    [InlineData(STORY_DIFFICULT.Hell, "Title")]
    public void DefeatSavesTheFailThenStoryMainOrAHellRunEnds(STORY_DIFFICULT difficult, string next)
    {
        // Level 0 with 10 hp and one unpressed note at 3 s.
        PlayStage(difficult, STORY_CATEGORY.INE, 0, 10, 3000);

        RunUntil(() => Shown("1번째 패배..."), 30);
        Assert.Equal((true, MUSIC_STATE.Fail, 0), (Save.isBeforeFail, Save.musicState, Save.hp));
        // Normal stores failHp 11 and keeps the save; Hell keeps failHp 10 and drops the save, so
        // the run ends at Title.
        Assert.Equal(difficult == STORY_DIFFICULT.Hell ? (10, false) : (11, true), (Save.failHp, Save.isStoryData));
        PressUntil(KeyCode.Return, () => Scene == next);
        Assert.Equal(difficult == STORY_DIFFICULT.Hell, Shown("아아아아아아아아아아아!!!"));
    }
}
