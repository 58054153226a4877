// Scene Timming: the timing calibration. TimmingBGM opens one of three guide roots (MusicSync ->
// NoteSync -> Demo, chained by nextGuide); each root holds its TimmingGuide (a Generator with the
// bundled calibration chart), its TimmingJudgement and its tutorial pages. One OptionHandler (Escape)
// and the popups serve them all.
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

public static partial class Game
{
    /// <summary>
    /// The field is static, so later builds in the same run reuse the first prefab instead of
    /// creating another.
    /// </summary>
    static SeEffect tutorialSe;

    /// <summary>
    /// Builds three guide roots that share one chart, clip, handler and tutorial sound, then chains
    /// them in order and hands the roots to TimmingBGM.
    /// </summary>
    static void BuildTimming()
    {
        AddPopups();
        Add<ComboUI>("ComboUI");
        // The JudgeColor array has one default element per JUDGE value below None.
        Add<JudgeUI>("JudgeUI").Set("judgeColors", new JudgeUI.JudgeColor[(int)JUDGE.None]);
        var handler = Add<OptionHandler>("OptionHandler").Set("optionType", Option.SCENE.Timming);
        // Every guide's judgement listens on this one event, so closing the options reaches all
        // three.
        var onClosePause = new UnityEvent<string>();
        handler.Set("onClosePause", onClosePause);
        var bgm = Add<TimmingBGM>("TimmingBGM");

        // 싱크용 채보 : 120 BPM, 2초부터 한 박자(0.5초)마다 한 라인씩 8개, 곡 길이 7초
        var info = new MusicInfo { title = "Timming", bpm = 120 };
        var sheet = new MusicSheet.SheetData
        {
            fileName = "Timming", key = KEY.Key4, mode = MODE.Messi, level = 1,
            notes = Enumerable.Range(0, 8).Select(i => new NoteData { type = NOTE.Single, index = i % 4, headMilliSec = 2000 + 500 * i, tailMilliSec = 2000 + 500 * i }).ToArray(),
        };
        // Both files are built once and shared by all three guides.
        var infoFile = new TextAsset(CryptManager.Encrypt(JsonUtility.ToJson(info)));
        var sheetFile = new TextAsset(CryptManager.Encrypt(JsonUtility.ToJson(sheet)));
        // 44100 × 7 samples at 44100 Hz is a two-channel clip of 7 s. No sample data is written
        // into it here.
        var clip = AudioClip.Create("Timming", 44100 * 7, 2, 44100, false);
        tutorialSe ??= GameObject.CreatePrefab("TutorialSe").AddComponent<SeEffect>();

        var guides = new[] { TimmingGuide.TIMMING.MusicSync, TimmingGuide.TIMMING.NoteSync, TimmingGuide.TIMMING.Demo }.Select(type =>
        {
            var root = new GameObject("Guide" + type);
            // Every root starts hidden.
            root.SetActive(false);
            var syncPivot = Pivot("SyncPivot", root.transform);
            var guide = Add<TimmingGuide>("TimmingGuide", syncPivot);
            var beat = Add<BeatBar>("BeatBar", guide.transform);
            // The beat bar is the manager's template and stays switched off.
            beat.Set("barLine", Add<BeatBarLine>("BarLine", beat.transform)).gameObject.SetActive(false);
            guide.gameObject.AddComponent<BeatBarManager>().Set("beatPrefab", beat);

            var judgement = Add<TimmingJudgement>("TimmingJudgement", root.transform)
                .Set("hotKeys", Enumerable.Range(0, 4).Select(i => (TMP_Text)Add<TextMeshProUGUI>("HotKey" + i, root.transform)).ToArray());
            var onHitOffset = new UnityEvent<JUDGE, double, double>();
            onHitOffset.AddListener(guide.OnHitMilliText);
            judgement.Set("onHitOffset", onHitOffset).Set("onEndJudge", UnityCall(guide.OnEndJudgement));
            // The string argument is ignored; each judgement only needs to hear that the options
            // closed.
            onClosePause.AddListener(_ => judgement.OnCloseOption());

            var tutorial = Add<StoryTutorial>("Tutorial", root.transform);
            tutorial.Set("seEffectPrefab", tutorialSe)
                .Set("panels", Enumerable.Range(0, 2).Select(i => Pivot("Page" + i, tutorial.transform).gameObject).ToArray())
                .gameObject.SetActive(false);

            // Each guide gets its own notes, gear and judge line under its root, while the chart,
            // clip, handler and bgm are shared.
            return guide
                .Set("noteParent", Pivot("Notes", guide.transform))
                .Set("notePrefab", Template<Note>("Note", guide.transform))
                .Set("longNotePrefab", Template<LongNote>("LongNote", guide.transform))
                .Set("syncPivot", syncPivot)
                .Set("beatManager", guide.GetComponent<BeatBarManager>())
                .Set("gearBackPivot", Pivot("GearBackPivot", root.transform))
                .Set("gearBack", Add<GearBack>("GearBack", root.transform))
                .Set("gearBasePivot", Pivot("GearBasePivot", root.transform))
                .Set("gearBase", Add<GearBase>("GearBase", root.transform))
                .Set("judgement", judgement)
                .Set("infoFile", infoFile).Set("sheetFile", sheetFile).Set("audioClip", clip)
                .Set("handler", handler)
                .Set("realJudgeLine", (RectTransform)Add<Animation>("RealJudgeLine", root.transform).transform)
                .Set("tutorialType", type).Set("tutorialPanel", tutorial).Set("bgm", bgm);
        }).ToArray();

        // The guides are chained MusicSync to NoteSync to Demo; the last one gets no nextGuide. A
        // root is a parentless GameObject, so transform.root of each guide is its root.
        for (int i = 0; i + 1 < guides.Length; i++)
            guides[i].Set("nextGuide", guides[i + 1].transform.root.gameObject);
        // The roots are handed over in the same order as the chain.
        bgm.Set("guidPanels", guides.Select(g => g.transform.root.gameObject).ToArray());
    }

    // 노트 원본 : 꺼둔 채로 씬에 둠
    static T Template<T>(string name, Transform parent) where T : Note
    {
        var note = Inactive<T>(name, parent);
        // The cast throws InvalidCastException if the note's transform isn't a RectTransform.
        note.rectTransform = (RectTransform)note.transform;
        return note;
    }
}
