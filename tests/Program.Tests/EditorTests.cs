/*
 * Tests that load the Editor scene and drive it with simulated mouse and key input at the world
 * positions of its objects. Results are read from the sheet open in EditGenerator.Instance, from
 * the files written under Music, and from ScreenText.Lines. The helpers turn intent into input
 * with frame gaps: Click, Drag and Keys space out presses; Type clears and fills a named field; At
 * finds a lane over a snap line. The last test runs the Converter scene.
 */
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The chart editor as its builder joins it, driven with the mouse and keys on screen coordinates.
/// </summary>
public class EditorTests : GameTest
{
    EditGenerator generator => EditGenerator.Instance;
    MusicSheet sheet => generator.bundle.sheet;

    /// <summary>
    /// Subtracts a millisecond so the run stays under count frames at 60 fps. For example,
    /// Frames(3) runs 0.049 s.
    /// </summary>
    void Frames(int count) => Run(count / 60f - 0.001f);

    /// <summary>
    /// The pointer moves a frame before the press, so hover handling sees it first. Press and
    /// release are set together, and three frames follow.
    /// </summary>
    void Click(Vector3 at, int button = 0)
    {
        Input.SetMousePosition(at);
        Frames(1);
        Input.PressMouse(button);
        Input.ReleaseMouse(button);
        Frames(3);
    }

    void Drag(Vector3 from, Vector3 to)
    {
        // Press, move and release fall on separate frames, so the editor sees a drag rather than a
        // click.
        Input.SetMousePosition(from);
        Frames(1);
        Input.PressMouse(0);
        Frames(1);
        Input.SetMousePosition(to);
        Frames(1);
        Input.ReleaseMouse(0);
        Frames(3);
    }

    void Keys(params KeyCode[] keys)
    {
        // All keys go down in the same frame, so chords such as Ctrl+Shift+Z register together.
        foreach (var key in keys) Input.PressKey(key);
        Frames(1);
        foreach (var key in keys) Input.ReleaseKey(key);
        Frames(2);
    }

    /// <summary>
    /// Single requires exactly one button with that name in the scene.
    /// </summary>
    void Press(string button) => Click(Object.FindObjectsOfType<Button>().Single(b => b.name == button).transform.position);

    // 입력란을 눌러 내용을 지우고 입력, Return
    void Type(string field, string text)
    {
        var input = Object.FindObjectsOfType<TMP_InputField>().Single(f => f.name == field);
        Click(input.transform.position);
        // One Backspace tap per character, then two frames per character plus one to let them
        // apply, before the new text is typed. The closing Return also confirms the window the
        // field sits in.
        for (int i = input.text.Length; i > 0; i--) Input.TapKey(KeyCode.Backspace);
        Frames(input.text.Length * 2 + 1);
        Input.TypeText(text);
        Frames(1);
        Keys(KeyCode.Return);
    }

    // 레인의 가운데, 박자의 n 번째 스냅 라인 바로 위
    Vector3 At(int lane, int beat, int step = 0)
    {
        var bar = Object.FindObjectsOfType<EditBeatBar>().Single(b => b.index == beat);
        var lines = bar.GetComponentsInChildren<EditBeatBarLine>();
        // Snap lines are read from the end of the child list, so step 0 is the last one.
        // GearBack.IndexToLocalX gives the lane offset from the bar's x, and the 2 units are taken
        // off again when the preview snaps onto the line.
        return new Vector3(bar.transform.position.x + GearBack.IndexToLocalX(lane), lines[lines.Length - 1 - step].transform.position.y + 2);
    }

    bool Shown(string line) => ScreenText.Lines.Contains(line);

    void Open(string song)
    {
        SceneManager.LoadScene("Editor");
        Frames(5);
        Type("FileName", song);
        // Waits until the bundle for the typed folder is loaded, not just any bundle.
        RunUntil(() => generator.bundle != null && generator.bundle.folder == song);
        Frames(2);
    }

    void PopupAnswer(KeyCode key = KeyCode.Return)
    {
        // 0.2 s lets the popup appear before the key, and 0.1 s lets the answer apply.
        Run(0.2f);
        Keys(key);
        Run(0.1f);
    }

    [Fact]
    public void OpenRefusesUnknownNameThenOpensTypedSongWithUser()
    {
        SceneManager.LoadScene("Editor");
        Frames(5);
        Assert.NotNull(BundlePackage.user);
        Assert.True(Shown("Sample03") && Shown("Random"));

        Type("FileName", "Nothing");
        Assert.True(Shown("Nothing은(는) 존재하지 않습니다."));
        Keys(KeyCode.Escape); // 처음 여는 창은 취소할 수 없음
        Type("FileName", "Sample03");
        RunUntil(() => Shown("파일을 열었습니다."));
        Assert.Equal("Sample03", generator.bundle.folder);
        Assert.True(Shown("샘플 세 번째 곡 - 새 시트") && Shown("1/4"));

        // Once a song is open, Escape does cancel the Open window and the sheet stays as it was.
        Press("Open");
        Keys(KeyCode.Escape);
        Assert.False(Windows.isShowing);
        Assert.Equal("Sample03", generator.bundle.folder);
    }

    [Fact]
    public void FileRowDoubleClickOpensSong()
    {
        SceneManager.LoadScene("Editor");
        Frames(5);
        var row = Object.FindObjectsOfType<EditFile>().Single(f => f.GetComponentInChildren<Text>().text == "Sample02");
        // Two clicks on the same row act as a double click.
        Click(row.transform.position);
        Click(row.transform.position);
        RunUntil(() => generator.bundle != null);
        Assert.Equal("Sample02", generator.bundle.folder);
    }

    [Fact]
    public void SongWithoutInfoAsksForItFirst()
    {
        var folder = Path.Combine(dataPath, "Music", "NewSong");
        Directory.CreateDirectory(folder);
        // The folder has only audio and no .info file, so opening it brings up the info window.
        File.Copy(Path.Combine(dataPath, "Music", "Sample01", "Sample01.ogg"), Path.Combine(folder, "NewSong.ogg"));
        SceneManager.LoadScene("Editor");
        Frames(5);
        Type("FileName", "NewSong");
        RunUntil(() => Windows.isShowing && Object.FindObjectsOfType<TMP_InputField>().Any(f => f.name == "Title"));

        Keys(KeyCode.Escape); // 새 노래는 취소 불가
        // Return with an empty title is refused. Typing the title then submits again, and the
        // empty BPM is refused next.
        Keys(KeyCode.Return);
        Assert.True(Shown("제목을 입력해주세요."));
        Type("Title", "새 노래"); // Return 은 창의 확인도 누름
        Assert.True(Shown("BPM은 0보다 커야 합니다."));
        Type("Category", "REMIX");
        Type("Bpm", "120");
        RunUntil(() => Shown("파일을 열었습니다."));

        // The .info file is written encrypted, and BEAT4 is the meter kept when none is chosen.
        var info = JsonUtility.FromJson<MusicInfo>(CryptManager.Decrypt(File.ReadAllText(Path.Combine(folder, "NewSong.info"))));
        Assert.Equal(("새 노래", 120, MUSIC_CATEGORY.REMIX, BEAT_METER.BEAT4), (info.title, info.bpm, info.musicCategory, info.beatMeter));
        Assert.Equal(120, Music.Instance.bpm);
    }

    [Fact]
    public void PlaceSingleAndLongNotesDeleteUndoRedo()
    {
        // With 1/4 snap a step is 150 ms and beat n starts at 600n ms.
        Open("Sample03"); // BPM 100 : 1박 600ms

        Input.SetMousePosition(At(1, 1, 2));
        Frames(2);
        var preview = Object.FindObjectsOfType<EditPreviewNote>().Single();
        // Hovering shows one preview note on lane 1, placed on the hovered line, which is tinted
        // red.
        Assert.Equal((1, At(1, 1, 2).x, At(1, 1, 2).y - 2), (preview.editIndex, preview.transform.position.x, preview.transform.position.y));
        var hovered = Object.FindObjectsOfType<EditBeatBarLine>().Single(l => l.GetComponent<Image>().color == new Color(1f, 0f, 0f, 0.3f));
        Assert.Equal(preview.transform.position.y, hovered.transform.position.y);

        Click(At(1, 1));
        // The click places a single at beat 1 (600 ms). The drag from beat 1 to beat 2 step 2
        // places a long note ending at 1200 + 2 × 150 = 1500 ms. The title gains " *" as the
        // unsaved mark.
        Drag(At(2, 1), At(2, 2, 2));
        Assert.Equal(new[] { (NOTE.Single, 1, 600, 600), (NOTE.Long, 2, 600, 1500) },
            sheet.notes.Select(n => (n.type, n.index, (int)System.Math.Round(n.headMilliSec), (int)System.Math.Round(n.tailMilliSec))));
        Assert.True(Shown("샘플 세 번째 곡 - 새 시트 *"));

        Click(At(1, 1), 1); // 우클릭으로 삭제
        Frames(1);
        Assert.Equal(NOTE.Long, sheet.notes.Single().type);
        Assert.Empty(Object.FindObjectsOfType<EditNote>());

        // The first undo restores the deleted single. Two more undos remove both notes, and two
        // redos put them back.
        Keys(KeyCode.LeftControl, KeyCode.Z);
        Assert.Equal(2, sheet.notes.Length);
        Keys(KeyCode.LeftControl, KeyCode.Z);
        Keys(KeyCode.LeftControl, KeyCode.Z);
        Assert.Empty(sheet.notes);
        Keys(KeyCode.LeftControl, KeyCode.LeftShift, KeyCode.Z);
        Keys(KeyCode.LeftControl, KeyCode.LeftShift, KeyCode.Z);
        Assert.Equal(2, sheet.notes.Length);
        // A right click on beat 2 falls inside the long note's 600–1500 ms body and deletes it,
        // leaving one note.
        Click(At(2, 2), 1); // 롱노트 몸통
        Assert.Equal(NOTE.Single, sheet.notes.Single().type);
        Assert.Equal("1", Object.FindObjectOfType<EditInfoUI>().transform.Find("noteCountText").GetComponent<TMP_Text>().text);
    }

    [Fact]
    public void FillAfterPopupAndClear()
    {
        Open("Sample03");
        Keys(KeyCode.F4);
        PopupAnswer(KeyCode.Escape); // 아니오
        Assert.Empty(sheet.notes);

        Keys(KeyCode.F4);
        PopupAnswer();
        // 한 마디마다 3번 레인 탭, 곡 끝(19.8초)까지 : 2.4초 간격 9개
        Assert.Equal(9, sheet.notes.Length);
        Assert.All(sheet.notes, n => Assert.Equal((NOTE.Single, 3), (n.type, n.index)));

        Keys(KeyCode.F3);
        PopupAnswer();
        // Beats at 0, 0.6, …, 19.2 s give 19.2 / 0.6 + 1 = 33.
        Assert.Equal(33, sheet.notes.Length); // 1박(0.6초)마다, 곡 끝(19.8초) 전까지

        Press("Clear");
        Assert.Empty(sheet.notes);
        Assert.Empty(Object.FindObjectsOfType<EditNote>());
    }

    [Fact]
    public void PlaybackScrollSpeedAndSnap()
    {
        Open("Sample03");
        var music = Music.Instance;
        float start = generator.transform.localPosition.y;

        Keys(KeyCode.Space);
        Run(1f);
        Assert.True(music.isPlaying);
        // One second of play moves the generator more than 500 units down. Ctrl+Space stops
        // playback and returns it to the start.
        Assert.True(generator.transform.localPosition.y < start - 500);
        Keys(KeyCode.LeftControl, KeyCode.Space);
        Assert.False(music.isPlaying);
        Assert.Equal(start, generator.transform.localPosition.y, 1);

        // 기어 위 휠 : 스냅 한 칸 (1/4 박 = 0.15초)
        Input.SetMousePosition(At(0, 1));
        Input.Scroll(1);
        Frames(3);
        Assert.Equal(0.15f, music.audio.time, 2);
        // One wheel step moves 0.15 s, and the generator moves 0.15 × 640 units, so here the
        // offset is time times 640.
        Assert.Equal(start - 0.15f * 640, generator.transform.localPosition.y, 0);

        Keys(KeyCode.Alpha2);
        // Alpha2 shows speed x2.1, and Ctrl with the wheel down lowers it by 0.1 to 2.0 in the
        // user's settings.
        Assert.True(Shown("x2.1"));
        Input.PressKey(KeyCode.LeftControl);
        Input.Scroll(-1);
        Frames(3);
        Input.ReleaseKey(KeyCode.LeftControl);
        Assert.Equal(2.0f, BundlePackage.user.UserSpeed);

        Input.PressKey(KeyCode.LeftAlt);
        Input.Scroll(1);
        Frames(3);
        Input.ReleaseKey(KeyCode.LeftAlt);
        // Alt with the wheel up moves the snap from 1/4 to 1/5, and each beat bar then has five
        // lines.
        Assert.True(Shown("1/5"));
        Assert.Equal(5, Object.FindObjectsOfType<EditBeatBar>().First().GetComponentsInChildren<EditBeatBarLine>().Length);
    }

    [Fact]
    public void SaveRefusesEmptyMakerWrongLevelAndEmptySheet()
    {
        Open("Sample03");
        // The checks come in order: empty maker, then empty sheet, then a level of 16 on the
        // normal mode, then Minsu mode with level 3. Each failure is closed with the popup's
        // Return.
        Press("Save");
        Assert.True(Shown("저장 실패 / 제작자 이름이 비었습니다."));
        PopupAnswer();

        Type("Maker", "tester");
        Press("SaveAs");
        Assert.True(Shown("저장 실패 / 노트 정보가 없습니다."));
        PopupAnswer();

        // One note so the empty-sheet check passes and the level check is reached.
        Click(At(0, 0));
        Type("Level", "16");
        Press("Save");
        Assert.True(Shown("저장 실패 / 일반 난이도의 레벨은 / 민수가 될 수 없습니다."));
        PopupAnswer();

        Type("Mode", "Minsu");
        Type("Level", "3");
        Press("Save");
        Assert.True(Shown("저장 실패 / 민수 난이도의 레벨을 / 민수1~민수5로 설정해주세요."));
        // Failed saves write nothing: the folder still has its two .txt sheets.
        Assert.Equal(2, Directory.GetFiles(Path.Combine(dataPath, "Music", "Sample03"), "*.txt").Length);
        PopupAnswer();
    }

    [Fact]
    public void SaveAsLoadsBackEqualAndJoinsLibrary()
    {
        Open("Sample03");
        Type("Maker", "tester");
        Type("Level", "7");
        Click(At(0, 0, 1));
        Drag(At(3, 1), At(3, 2));
        var notes = sheet.notes.ToArray();

        Press("SaveAs");
        // SaveAs suggests the song name plus the mode as the file name.
        Assert.Equal("Sample03 Messi", Object.FindObjectsOfType<TMP_InputField>().Single(f => f.name == "FileName").text);
        Keys(KeyCode.Return);
        Assert.True(Shown("파일 저장 완료"));
        Assert.True(File.Exists(Path.Combine(dataPath, "Music", "Sample03", "Sample03 Messi.txt")));

        Press("New");
        Assert.Empty(sheet.notes);
        Press("Load");
        Type("FileName", "Sample03 Messi");
        Assert.True(Shown("파일 열기 완료"));
        Assert.Equal(("tester", MODE.Messi, 7), (sheet.Maker, sheet.mode, sheet.level));
        // After New and Load the sheet matches the saved one: maker, mode, level and every note's
        // type, lane and times.
        Assert.Equal(notes.Select(n => (n.type, n.index, n.headMilliSec, n.tailMilliSec)), sheet.notes.Select(n => (n.type, n.index, n.headMilliSec, n.tailMilliSec)));

        // 열 수 없는 파일 (다른 프로그램이 잠금) : 실패 알림, 시트는 그대로
        Press("Load");
        // The file is held open with FileShare.None while its name is typed, so the load fails and
        // level 7 stays.
        using (File.Open(Path.Combine(dataPath, "Music", "Sample03", "Sample03 Messi.txt"), FileMode.Open, FileAccess.ReadWrite, FileShare.None))
            Type("FileName", "Sample03 Messi");
        Assert.Contains(ScreenText.Lines, l => l.StartsWith("시트 일기 실패!"));
        Assert.Equal(7, sheet.level);

        Boot();
        var song = BundlePackage.allBundles.Single(b => b.rootFileName == "Sample03");
        // A fresh boot lists Messi first among the song's active modes, since the new sheet file
        // is in its folder.
        Assert.Equal(new[] { MODE.Messi, MODE.Angel, MODE.Minsu }, song.ActiveModes);
    }

    static string Json(string file)
    {
        var json = CryptManager.Decrypt(File.ReadAllText(file).Trim());
        // Decrypts, parses by extension and serializes again, so the comparison ignores formatting
        // differences between input and output.
        return file.EndsWith(".info") ? JsonUtility.ToJson(JsonUtility.FromJson<MusicInfo>(json)) : JsonUtility.ToJson(JsonUtility.FromJson<MusicSheet.SheetData>(json));
    }

    [Fact]
    public void ConverterWritesEachSheetAndInfoReencrypted()
    {
        SceneManager.LoadScene("Converter");
        bool quit = false;
        Application.quitRequested += () => quit = true;
        // The Converter requests a quit when done, and the test allows up to 12 s.
        RunUntil(() => quit, 12f);

        // Every .txt or .info under Music outside output folders is an input. Each must have a
        // copy in the output folder beside it with the same JSON.
        var input = Directory.GetFiles(Path.Combine(dataPath, "Music"), "*.*", SearchOption.AllDirectories)
            .Where(f => !f.Contains("output") && (f.EndsWith(".txt") || f.EndsWith(".info"))).ToArray();
        Assert.True(Shown($"총 {input.Length}의 파일을 / 성공적으로 변환했습니다."));
        foreach (var file in input)
        {
            var output = Path.Combine(Path.GetDirectoryName(file), "output", Path.GetFileName(file));
            Assert.Equal(Json(file), Json(output));
        }
    }
}
