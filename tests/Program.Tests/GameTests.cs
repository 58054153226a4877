/*
 * Plays whole songs in the Game scene on top of the fixture's frame loop. Select picks a song and
 * mode and can have its chart replaced with hand-built notes. LoadGame then loads the music and
 * enters Game. Until and Tap time key presses against the generator's music clock, and Judged
 * waits until enough judgements have been counted before the result is read. Private scene objects
 * such as the HP image, combo text and hit sound source are read by reflection through Field. The
 * assertions cover judges, combo, score, rank, HP, saved records and the move to Result, Main or a
 * second Game load.
 */
using System;
using System.Linq;
using System.Reflection;
using Lordetra.UserRecord;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class GameTests : GameTest
{
    /// <summary>
    /// Lane index 0..3 maps to D, F, J, K. Tap indexes this array directly, so a lane outside 0..3
    /// throws.
    /// </summary>
    static readonly KeyCode[] lanes = { KeyCode.D, KeyCode.F, KeyCode.J, KeyCode.K };

    // 곡 선택 화면이 넘겨주는 것 : 일반 모드, 고른 곡과 모드
    PlayMusicBundle Select(string song, MODE mode, GAMEMODE gameMode = GAMEMODE.OFF)
    {
        // Booting to Title first means each test starts from fully loaded data. Turning story mode
        // off selects the normal-mode path.
        Boot("Title");
        BundlePackage.user.isStoryMode = false;
        BundlePackage.closet.gameMode = gameMode;
        // First throws if no bundle has this root file name, so the song must exist in the copied
        // data folder.
        var bundle = BundlePackage.allBundles.First(b => b.rootFileName == song);
        // The mode is changed before the bundle is returned, so any notes a caller assigns to
        // sheet go to the sheet of the chosen mode.
        bundle.ChangeMode(mode);
        BundlePackage.user.selectedBundle = bundle;
        return bundle;
    }

    // MainLoading 처럼 : 음악을 불러온 뒤 Game 씬
    void LoadGame()
    {
        bool loaded = false;
        // UpdateMusic reports completion only through the callback. RunUntil keeps frames running
        // so the load can finish, and fails after the default 10 s.
        BundlePackage.user.selectedBundle.UpdateMusic(() => loaded = true);
        RunUntil(() => loaded);
        // Game is loaded only after the music is ready, matching the order the loading screen
        // uses.
        SceneManager.LoadScene("Game");
        RunUntil(() => Scene == "Game");
    }

    /// <summary>
    /// A single note has its tail equal to its head, so it has zero length. A long note keeps
    /// separate head and tail times.
    /// </summary>
    static NoteData Single(int lane, double ms) => new NoteData { type = NOTE.Single, index = lane, headMilliSec = ms, tailMilliSec = ms };
    static NoteData Long(int lane, double head, double tail) => new NoteData { type = NOTE.Long, index = lane, headMilliSec = head, tailMilliSec = tail };

    static string Scene => SceneManager.GetActiveScene().name;

    // 다음 프레임의 음악 시간이 ms 이상이 될 때까지 (키는 다음 프레임에 눌린다)
    void Until(double ms) => RunUntil(() => Generator.deltaCurrentMilliSec + 1000 / 60d >= ms, 40);

    void Tap(int lane, double ms)
    {
        // Until returns on the frame before the clock passes ms. The tap is then seen on the next
        // frame, which lands at or at most one 1/60 s frame (about 16.7 ms) past ms.
        Until(ms);
        Input.TapKey(lanes[lane]);
    }

    ScoreBase Judged(int notes)
    {
        // The wait succeeds once the summed judgement counts reach the requested number, within 40
        // s of game time.
        RunUntil(() => Judgement.result.noteScore.Sum >= notes, 40);
        return Judgement.result;
    }

    // 씬이 쥐고 있는 것 (체력 바, 콤보 글자...)
    static T Field<T>(object target, string name) => (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);

    /// <summary>
    /// The fill amount is 1 at full HP and 0 when empty, so HP ratios can be compared directly.
    /// </summary>
    static float Hp() => Field<Image>(Singleton<GearBack>.Instance, "hpImage").fillAmount;

    /// <summary>
    /// Needs an exact line match, unlike the substring match in the song-select tests.
    /// </summary>
    static bool Shown(string text) => ScreenText.Lines.Contains(text);

    /// <summary>
    /// Both rows use the same key presses and differ only in game mode, so the expected judges,
    /// score and rank show what PLUS changes.
    /// </summary>
    [Theory]
    // 누른 시각 (노트 기준 ms) : 0, 0, 0, -30, 45, 70.5, 110, 안 누름 (미러라서 레인은 반대 키)
    [InlineData(GAMEMODE.OFF, 5, 1, 1, 1, 7, 76.25f, 266875, RANK.Chicken)]
    [InlineData(GAMEMODE.PLUS, 4, 1, 1, 2, 6, 63.75f, 223125, RANK.Noob)]
    public void KeyTimingsGiveJudgesComboScoreAndRank(GAMEMODE mode, int perfect, int great, int good, int miss, int combo, float rate, int score, RANK rank)
    {
        // There are seven offsets for eight notes, so the last note is never pressed and always
        // ends as a miss.
        double[] offsets = { 0, 0, 0, -30, 45, 70.5, 110 };
        // Eight notes at 2000, 2500 … 5500 ms, cycling through lanes 0, 1, 2, 3.
        var notes = Enumerable.Range(0, 8).Select(i => Single(i % 4, 2000 + 500 * i)).ToArray();
        Select("Sample01", MODE.Messi, mode).sheet.notes = notes;
        // The mirror pattern is set after Select and before loading. This is why the taps below
        // use lane 3 - i % 4.
        BundlePackage.closet.pattern = PATTERN.MIRROR;
        LoadGame();

        // 음악과 영상은 1 초 + 시작 지연 2.2 초 뒤에
        var music = Music.Instance;
        // Counts game time in 1/60 s steps until the music starts, so the measured wait has frame
        // granularity.
        float wait = 0;
        for (; !music.isPlaying; wait += 1 / 60f)
            Run(1 / 60f);
        Assert.InRange(wait, 3.2f, 3.3f);
        Assert.True(music.video.isPlaying);

        for (int i = 0; i < offsets.Length; i++)
            Tap(3 - i % 4, notes[i].headMilliSec + offsets[i]);

        // Waiting for eight judgements includes the untouched last note, which only becomes a miss
        // once it passes its window.
        var result = Judged(8).noteScore;
        // The bad count is zero in both rows, so none of the offsets falls in the bad window.
        Assert.Equal((perfect, great, good, 0, miss), (result.perfect, result.great, result.good, result.bad, result.miss));
        Assert.Equal((combo, score, rank), (result.highCombo, result.score, Judgement.result.rank));
        // The rate is compared to two decimal places.
        Assert.Equal(rate, result.rate, 2);
    }

    [Fact]
    public void LongNoteHeldTicksComboAndOneReleasedEarlyMisses()
    {
        // Two long notes: lane 0 from 2000 to 3000 ms, and lane 1 from 4000 to 5000 ms.
        Select("Sample01", MODE.Messi).sheet.notes = new[] { Long(0, 2000, 3000), Long(1, 4000, 5000) };
        LoadGame();

        Until(2000);
        // PressKey holds the key down until ReleaseKey, unlike TapKey. Holding is what makes the
        // long-note ticks count.
        Input.PressKey(KeyCode.D);
        Run(0.05f);
        // Checked 0.05 s after the press, while the hit sound is still playing.
        Assert.True(Field<AudioSource>(Singleton<DirectWav>.Instance, "source").isPlaying); // 타격음
        // Released at 3200 ms, after the 3000 ms tail, so the first long note is held to its end.
        Until(3200);
        Input.ReleaseKey(KeyCode.D);
        // 1 + 1000 / 125 : 머리와 8 틱, 끝까지 눌렀으니 콤보가 이어짐
        Assert.Equal("9", Field<TMPro.TMP_Text>(Singleton<ComboUI>.Instance, "comboText").text);

        // The second note is pressed at its head and released at 4500 ms, halfway through its 1000
        // ms length.
        Until(4000);
        Input.PressKey(KeyCode.F);
        Until(4500);
        Input.ReleaseKey(KeyCode.F);

        // High combo 14 is the 9 from the first note plus the second note's head and 4 ticks (5)
        // before the early release.
        var result = Judged(2).noteScore;
        // 두 번째는 머리와 4 틱 뒤 떼서 미스 : 정확도는 끝 판정만 (레게노, 미스)
        Assert.Equal((14, 1, 14), (result.perfect, result.miss, result.highCombo));
        // One more short run lets the combo display react to the miss before it is checked.
        Run(0.1f);
        Assert.False(Field<TMPro.TMP_Text>(Singleton<ComboUI>.Instance, "comboText").enabled); // 끊긴 콤보는 숨김
        Assert.Equal((50f, 175000), (result.rate, result.score));
        Assert.False(Judgement.result.isFullCombo);
    }

    [Fact]
    public void AutoModePlaysItselfToResultWithoutRecord()
    {
        // AUTO mode on the Angel sheet plays the song's own chart with no key input.
        Select("Sample01", MODE.Angel, GAMEMODE.AUTO);
        LoadGame();

        // Allows up to 40 s of game time for the song to end and the Result scene to load.
        RunUntil(() => Scene == "Result", 40);
        Assert.True(Shown("PERFECT / PLAY"));
        Assert.Equal(RANK.Noob, Judgement.result.rank);
        // The high score list stays empty, so the auto play is not recorded.
        Assert.Empty(BundlePackage.userRecord.highscoreList);

        // 결과 화면이 끝나면 Enter 로 곡 선택
        RunUntil(() => Shown("처음부터 차근차근 / 다시 시작해보도록 하죠~"));
        // A second passes after the comment appears before Enter is sent.
        Run(1);
        Input.TapKey(KeyCode.Return);
        RunUntil(() => Scene == "Main");
    }

    [Fact]
    public void HpZeroIsGameOverWithFailRecordedThenRetry()
    {
        var bundle = Select("Sample01", MODE.Minsu);
        LoadGame();
        // The game-over panel is a private field of the note generator, read once and then polled.
        var over = Field<GameOver>(NoteGenerator.Instance, "gameOver");

        // 민수 : 체력 840, 미스마다 60
        RunUntil(() => Hp() < 1);
        // One miss at 60 damage leaves 780 of 840 HP, about 0.929 of the bar.
        Assert.Equal(780 / 840f, Hp(), 3);
        // Allows up to 20 s for the misses to drain HP to zero and the game-over panel to
        // activate.
        RunUntil(() => over.gameObject.activeSelf, 20);
        Assert.Equal(0, Hp());
        RunUntil(() => over.GetComponentInChildren<MenuWindow>() != null, 5);
        Run(0.2f);

        // The fail is recorded: fail count 1, no clears, saved encrypted under USER_RECORD, and
        // the FailMother achievement advances to 1.
        var high = BundlePackage.userRecord.GetHighScore(bundle, false);
        Assert.Equal((1, 0), (high.failCount, high.clearCount));
        Assert.Contains("\"failCount\": 1", CryptManager.Decrypt(PlayerPrefs.GetString("USER_RECORD")));
        Assert.Equal(1, BundlePackage.archivement.archiveDatas.First(a => a.id == ARCHIVEMENT.FailMother).progress);

        // 메뉴 첫 버튼 : 다시하기
        Input.TapKey(KeyCode.Return);
        // ScreenText logs every scene load, so two Game lines mean the first play plus the retry.
        RunUntil(() => ScreenText.Lines.Count(l => l == "[Scene] Game") == 2);
    }

    [Fact]
    public void LowerClearKeepsHighScoreAndCtrlPlaysAgain()
    {
        var bundle = Select("Sample01", MODE.Messi);
        bundle.sheet.notes = new[] { Single(0, 2000), Single(1, 2500) };
        // A prior clear of 350000 with 2 perfects is recorded before play, so the run below must
        // not replace it.
        BundlePackage.userRecord.OnRecord(new ScoreBase(RANK.Kagae) { noteScore = { perfect = 2, score = 350000, rate = 100 } }, bundle, true, false);
        LoadGame();

        // Only the first of the two notes is tapped, giving 1 perfect and 1 miss. That is a lower
        // score, but it still counts as a clear, so the clear count rises to 2.
        Tap(0, 2000);
        RunUntil(() => Scene == "Result", 20);
        var high = BundlePackage.userRecord.GetHighScore(bundle, false);
        Assert.False(HighScoreData.isNewScore);
        Assert.Equal((350000, 2, 1, 1), (high.noteScore.score, high.clearCount, Judgement.result.noteScore.perfect, Judgement.result.noteScore.miss));

        RunUntil(() => Shown("처음부터 차근차근 / 다시 시작해보도록 하죠~"));
        Run(1);
        // Ctrl on the result screen starts the same song again instead of going to song select.
        Input.TapKey(KeyCode.LeftControl);
        RunUntil(() => Scene == "Game");
    }

    [Fact]
    public void SpeedKeysChangeSpeedAndSaveIt()
    {
        Select("Sample01", MODE.Messi);
        LoadGame();
        Run(1);

        // The speed keys step by 0.1. Alpha2 raises the speed to 2.1, then Alpha1 twice lowers it
        // to 2.1 − 0.1 − 0.1 = 1.9, which is the value found in the saved USER_INFO.
        Input.TapKey(KeyCode.Alpha2);
        Run(0.1f);
        Assert.Equal(2.1f, BundlePackage.user.UserSpeed);
        Assert.True(Shown("x2.1"));
        Input.TapKey(KeyCode.Alpha1);
        Run(0.1f);
        Input.TapKey(KeyCode.Alpha1);
        Run(0.1f);
        Assert.Contains("\"userSpeed\": 1.9", CryptManager.Decrypt(PlayerPrefs.GetString("USER_INFO")));
    }

    // Escape : Option 씬이 열리고 게임이 멈춤
    Option Pause()
    {
        Input.TapKey(KeyCode.Escape);
        // Pausing needs both the pause flag and the Option overlay to exist, within 2 s.
        RunUntil(() => Generator.isPauseGame && UnityEngine.Object.FindObjectOfType<Option>() != null, 2);
        return UnityEngine.Object.FindObjectOfType<Option>();
    }

    // Option 의 버튼이 하듯 닫으면 명령이 NoteGenerator 로
    void Close(Option option, string command)
    {
        // Calling OnCloseOption directly stands in for clicking a button. The wait uses Unity's
        // null comparison, which treats the destroyed overlay as null.
        option.OnCloseOption(command);
        RunUntil(() => option == null);
    }

    [Fact]
    public void PauseThenContinueRetryAndGoSelect()
    {
        Select("Sample01", MODE.Messi);
        LoadGame();
        Until(1500);

        var option = Pause();
        // The music clock is read at pause time. After one second of frames it must be unchanged
        // to within 1 ms.
        var time = Generator.deltaCurrentMilliSec;
        Assert.False(Music.Instance.isPlaying);
        Run(1);
        Assert.Equal(time, Generator.deltaCurrentMilliSec, 1);

        // 계속 : 3 초 세고 다시 재생
        Close(option, "continue");
        // At 2.9 s into the 3 s countdown the game is still paused. It resumes within the next 0.5
        // s.
        Run(2.9f);
        Assert.True(Generator.isPauseGame);
        RunUntil(() => !Generator.isPauseGame, 0.5f);
        Assert.True(Music.Instance.isPlaying);

        // 음악이 0.3 초 앞서 나가면 다음 프레임에 채보가 음악을 따라감
        Music.Instance.audio.time += 0.3f;
        Run(1 / 60f);
        // The current sample divided by 44100 gives seconds at a 44.1 kHz rate, compared to two
        // decimals.
        Assert.Equal(Music.Instance.currentSample / 44100d, Generator.deltaCurrentSec, 2);

        Run(0.6f);
        // Retry reloads Game, so the scene log shows Game twice.
        Close(Pause(), "retry");
        RunUntil(() => ScreenText.Lines.Count(l => l == "[Scene] Game") == 2);

        Run(1);
        Close(Pause(), "goSelect");
        RunUntil(() => Scene == "Main");
    }

    [Fact]
    public void JenihunTreeShieldsMissesAndToolCutsDamage()
    {
        // Three notes that are never pressed, at 2000, 4000 and 9000 ms, so all of them miss.
        Select("Sample01", MODE.Messi).sheet.notes = new[] { Single(0, 2000), Single(1, 4000), Single(2, 9000) };
        BundlePackage.closet.EquipCard(BundlePackage.resourceBundle.GetCardEquip(CARD.Tree2));
        BundlePackage.closet.EquipCard(BundlePackage.resourceBundle.GetCardEquip(CARD.Tool2));
        // Equipped cards take effect only in modes switched on here, so Messi is switched on to
        // match the selected mode.
        BundlePackage.closet.SwitchApplyMode((int)MODE.Messi);
        LoadGame();

        RunUntil(() => Shown("제니훈 카드가 적용되었습니다.") && Shown("치즐도구J"));
        // 첫 미스는 나무가 막고 5 초 동안 무적
        Until(4300);
        // The second miss at 4000 ms still falls within the 5 s that follow the first miss at 2000
        // ms, so HP stays full.
        Assert.True(Shown("참나무J"));
        Assert.Equal(1f, Hp());
        // 그 뒤 미스는 데미지 20 - 15%
        Until(9300);
        // The 9000 ms miss is past the shield, so it deals 20 × 0.85 = 17 damage, leaving 383 of
        // 400 HP.
        Assert.Equal(383 / 400f, Hp(), 4);
    }

    [Fact]
    public void NoobProLeavesAPressOutsideEveryWindowAlone()
    {
        Select("Sample01", MODE.Messi).sheet.notes = new[] { Single(0, 2000), Single(1, 3000) };
        BundlePackage.closet.EquipCard(BundlePackage.resourceBundle.GetCardEquip(CARD.Noobpro2));
        BundlePackage.closet.SwitchApplyMode((int)MODE.Messi);
        LoadGame();
        // Added after loading so the card is in place before the early press.
        Judgement.Instance.AddNoobProCard(CARD.Noobpro2, 100); // 늘 발동

        // 1 초 일찍 누름 : 판정 없음, 첫 노트는 그대로 미스
        Tap(0, 1000);
        Tap(1, 3000);
        var result = Judged(2).noteScore;
        Assert.Equal((1, 1), (result.perfect, result.miss));
        Assert.False(Shown("눕프로해커J"));
    }

    [Fact]
    public void ResultShowsStatsAgainstOldHighScoreAndAddsExp()
    {
        var bundle = Select("Sample01", MODE.Messi);
        bundle.sheet.notes = new[] { Single(0, 2000), Single(1, 2500), Single(2, 3000) };
        var record = BundlePackage.userRecord;
        // The old record for this song is 200000 points: rate 85, combo 2, 2 hits, 1 perfect and 1
        // great. Each delta on the result screen is measured against these values.
        record.OnRecord(new ScoreBase(RANK.Pro) { noteScore = { highCombo = 2, hitCount = 2, perfect = 1, great = 1, rate = 85, score = 200000 } }, bundle, true, false);
        // Pattern matching on the name picks just the two other sample songs, each given a 350000
        // record.
        foreach (var other in BundlePackage.allBundles.Where(b => b.rootFileName is "Sample02" or "Sample03"))
            record.OnRecord(new ScoreBase(RANK.Kagae) { noteScore = { score = 350000 } }, other, true, false);
        // Experience is added before play, so the result screen starts at level 1 and shows the
        // rise to level 2.
        BundlePackage.user.AddExp();
        LoadGame();

        // Three on-time taps give 3 perfects at 100%, 350000 points, and a new high score.
        Tap(0, 2000);
        Tap(1, 2500);
        Tap(2, 3000);
        RunUntil(() => Scene == "Result", 20);
        Assert.True(HighScoreData.isNewScore);
        Assert.Equal(350000, record.GetHighScore(bundle, false).noteScore.score);

        RunUntil(() => Shown("LEVEL UP!"), 10);
        // 콤보 3, 타격 3, 레게노 3, 킹아 0 ... 정확도, 점수와 예전 기록과의 차이, 등급, 코멘트
        foreach (var text in new[] { "LV.1", "LV.2", "3", "100.00%", "350,000", "▲ 1", "▲ 2", "▼ 1", "▲ 15.00%", "리카게",
            "대박~~ 진짜 레게노네요!! / 축하드립니다!" })
            Assert.True(Shown(text), text);
        Assert.Equal(2, BundlePackage.user.UserLevel);

        // F2 : 원곡 영상을 볼지 묻고 예면 연다
        Input.TapKey(KeyCode.F2);
        RunUntil(() => Shown("원본 영상을 볼까요?"));
        Run(0.2f);
        Input.TapKey(KeyCode.Return);
        // Confirming logs an OpenURL line carrying the bundle's info url.
        RunUntil(() => Shown("[OpenURL] " + bundle.info.url));
        // 영상을 연 뒤에도 Enter 로 곡 선택으로
        Run(0.2f);
        Input.TapKey(KeyCode.Return);
        RunUntil(() => Scene == "Main");
    }
}
