// Scene Editor: the chart editor (nothing loads it; started by name). EditBundlePackage with the save
// bundles, the gear (EditGearBox) holding the moving EditGenerator with its beat grid (EditBeatBarManager,
// EditBeatBar prefab with 16 snap lines and 4 lanes), the previews, the note prefabs, the judgement for
// playback, and the UI: info panel with the sheet fields, menu buttons, position slider, folder/file dialog,
// song info dialog, the event system and popups.
// Screen coordinates (x right, y up, 1920x1080), for the mouse: lanes 0..3 at x 212, 337, 462, 587 (125
// wide); the judge line at y 100, the chart above it (a beat is 320 x speed x 60 / BPM high; stopped at the
// start, beat 0 sits a little above the line). Menu buttons at y 1000: Open x 1100, New 1250, Load 1400,
// Save 1550, Save as 1700, Info 1850; Clear at (1100, 900). Sheet fields at x 1400: maker y 900, mode 840,
// level 780. File dialog: rows from the top of y 800..400 at x 1400, name field (1400, 350), OK (1300, 280),
// Cancel (1500, 280). Song info dialog at x 1400: title y 700, artist 640, bpm 580, beat 520, category 460;
// OK (1300, 390), Cancel (1500, 390).
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static partial class Game
{
    static void BuildEditor()
    {
        Add<EditBundlePackage>("EditBundlePackage")
            .Set("_resourceBundle", GameAssets.resource)
            .Set("_userClosetBundle", GameAssets.closet)
            .Set("_settingBundle", GameAssets.setting)
            .Set("_userBundle", GameAssets.user);
        Add<DirectWav>("DirectWav");
        Add<AudioManager>("AudioManager");
        Add<EventSystem>("EventSystem");
        AddPopups();

        // 미리 듣기 : 자동 판정
        var judgement = Add<Judgement>("Judgement").Set("isAutoPlay", true);
        Add<ComboUI>("ComboUI");
        Add<JudgeUI>("JudgeUI").Set("judgeColors", new JudgeUI.JudgeColor[5]);

        var canvas = new GameObject("Canvas").transform;
        canvas.localPosition = new Vector3(960, 540, 0);
        var gear = Place((RectTransform)new GameObject("Gear").transform, 0, -440, 500, 980, 0f);
        gear.SetParent(canvas, false);
        Add<EditGearBox>("GearBox", canvas).Set("gearContents", new[] { gear });

        // 기어는 스킨 프리팹으로 바뀜
        var gearBackPivot = Pivot("GearBackPivot", gear);
        var gearBasePivot = Pivot("GearBasePivot", gear);
        var gearBack = Add<GearBack>("GearBack", gearBackPivot);
        var gearBase = Add<GearBase>("GearBase", gearBasePivot);

        // 움직이는 채보 : 싱크 피벗 아래에 비트 라인(레이캐스트 대상), 노트, 롱노트 시작점
        var generator = Add<EditGenerator>("Generator", gear);
        var syncPivot = Pivot("SyncPivot", generator.transform);
        var beatParent = Add<GraphicRaycaster>("BeatParent", syncPivot);
        var notes = Pivot("Notes", syncPivot);
        var startLine = Pivot("StartLine", syncPivot);
        var beatManager = generator.gameObject.AddComponent<EditBeatBarManager>()
            .Set("beatParent", beatParent.transform)
            .Set("beatPrefab", BeatBarPrefab());

        var previewNote = Place(Add<EditPreviewNote>("PreviewNote", gear), 0, 0, 125, 30, 0f);
        previewNote.gameObject.AddComponent<Image>().raycastTarget = false;
        var previewLongNote = Place(Add<EditPreviewLongNote>("PreviewLongNote", gear), 0, 0, 125, 0, 0f);
        previewLongNote.gameObject.AddComponent<Image>().raycastTarget = false;

        generator
            .Set("gearRect", gear)
            .Set("raycaster", beatParent)
            .Set("startLine", startLine)
            .Set("previewNote", previewNote)
            .Set("previewLongNote", previewLongNote)
            .Set("noteParent", notes)
            .Set("notePrefab", NotePrefab<EditNote>("EditNote"))
            .Set("longNotePrefab", NotePrefab<EditLongNote>("EditLongNote"))
            .Set("syncPivot", syncPivot)
            .Set("beatManager", beatManager)
            .Set("gearBackPivot", gearBackPivot)
            .Set("gearBack", gearBack)
            .Set("gearBasePivot", gearBasePivot)
            .Set("gearBase", gearBase)
            .Set("judgement", judgement);

        // 화면 UI : 좌표 = 화면 좌표
        var ui = Add<GraphicRaycaster>("UI").transform;
        Add<EditInfoUI>("EditInfoUI", ui)
            .Set("makerField", Field("Maker", ui, 1400, 900))
            .Set("modeField", Field("Mode", ui, 1400, 840))
            .Set("levelField", Field("Level", ui, 1400, 780));
        Add<EditSliderUI>("EditSliderUI", ui);

        // 메뉴 : 노래 열기, 새 시트, 불러오기, 저장, 다른 이름으로 저장, 노래 정보, 노트 전체 삭제
        MenuButton("Open", ui, 1100, 1000, () => EditGenerator.Instance.OnSelectMusic());
        MenuButton("New", ui, 1250, 1000, () => EditGenerator.Instance.bundle.CreateNewSheet());
        MenuButton("Load", ui, 1400, 1000, () => EditGenerator.Instance.bundle.LoadSheet());
        MenuButton("Save", ui, 1550, 1000, () => EditGenerator.Instance.bundle.SaveSheet());
        MenuButton("SaveAs", ui, 1700, 1000, () => EditGenerator.Instance.bundle.AnotherSaveSheet());
        MenuButton("Info", ui, 1850, 1000, () => EditGenerator.Instance.bundle.ChangeMusicInfo(false));
        MenuButton("Clear", ui, 1100, 900, () => EditGenerator.Instance.ClearAllNote());

        // 파일 창 : 제목과 목록은 패널 밖 (화면에 출력)
        var directory = Add<EditDirectory>("EditDirectory", ui);
        var filePanel = Pivot("FilePanel", directory.transform).gameObject;
        var fileParent = Place(Add<VerticalLayoutGroup>("Files", directory.transform), 1400, 600, 400, 400, 0.5f);
        var filePrefab = Add<EditFile>("File", fileParent.transform);
        var fileName = Add<Text>("FileName", filePrefab.transform);
        fileName.raycastTarget = false;
        filePrefab.Set("selectedImage", filePrefab.gameObject.AddComponent<Image>()).Set("fileNameText", fileName);
        directory
            .Set("panel", filePanel)
            .Set("fileParent", fileParent.transform)
            .Set("filePrefab", filePrefab)
            .Set("inputField", Field("FileName", filePanel.transform, 1400, 350));
        MenuButton("Confirm", filePanel.transform, 1300, 280, directory.OnConfirm);
        MenuButton("Cancel", filePanel.transform, 1500, 280, directory.OnCancel);
        filePanel.SetActive(false);

        // 노래 정보 창
        var musicInfo = Add<EditMusicInfo>("EditMusicInfo", ui);
        var infoPanel = Pivot("InfoPanel", musicInfo.transform).gameObject;
        musicInfo
            .Set("panel", infoPanel)
            .Set("titleField", Field("Title", infoPanel.transform, 1400, 700))
            .Set("artistField", Field("Artist", infoPanel.transform, 1400, 640))
            .Set("bpmField", Field("Bpm", infoPanel.transform, 1400, 580))
            .Set("beatMeterField", Field("BeatMeter", infoPanel.transform, 1400, 520))
            .Set("categoryField", Field("Category", infoPanel.transform, 1400, 460));
        MenuButton("Confirm", infoPanel.transform, 1300, 390, musicInfo.OnConfirm);
        MenuButton("Cancel", infoPanel.transform, 1500, 390, musicInfo.OnCancel);
        infoPanel.SetActive(false);
    }

    /// <summary>
    /// One beat of the grid: 16 snap lines laid out from the top (the last shown one is the beat's
    /// start), each taking the pointer over its share of the beat; 4 lane rects; the bar number.
    /// </summary>
    static EditBeatBar BeatBarPrefab()
    {
        var bar = GameObject.CreatePrefab("EditBeatBar").AddComponent<EditBeatBar>();
        Place(bar.transform, 0, 0, 500, Music.FIXED_BEAT_HEIGHT, 0f);
        bar.gameObject.AddComponent<VerticalLayoutGroup>();

        var lines = Enumerable.Range(0, 16).Select(i =>
        {
            var line = Place(Add<EditBeatBarLine>("Line" + i, bar.transform), 0, 0, 500, 20, 0f);
            var lineImage = Add<Image>("LineImage", line.transform);
            lineImage.raycastTarget = false;
            line.gameObject.AddComponent<BeatBarLineHandler>().Set("editBeatLine", line);
            return line.Set("lineImage", lineImage).Set("eventImage", line.gameObject.AddComponent<Image>());
        }).ToArray();
        var lanes = Enumerable.Range(0, 4).Select(i =>
            Place(Unlaid(new GameObject("Lane" + i), bar.transform), GearBack.IndexToLocalX(i), 0, 125, 10, 0f)).ToArray();
        var count = Unlaid(new GameObject("BarCount"), bar.transform).gameObject.AddComponent<TextMeshProUGUI>();
        count.raycastTarget = false;
        var barLine = Unlaid(new GameObject("BarLine"), bar.transform).gameObject.AddComponent<BeatBarLine>();

        return bar.Set("barLines", lines).Set("verticalLines", lanes).Set("barCountText", count).Set("barLine", barLine);
    }

    static RectTransform Unlaid(GameObject go, Transform parent)
    {
        go.transform.SetParent(parent, false);
        go.AddComponent<LayoutElement>().ignoreLayout = true;
        return (RectTransform)go.transform;
    }

    static T NotePrefab<T>(string name) where T : Note
    {
        var note = GameObject.CreatePrefab(name).AddComponent<T>();
        Place(note.transform, 0, 0, 125, 30, 0f);
        return note.Set("rectTransform", (RectTransform)note.transform);
    }

    static T Place<T>(T component, float x, float y, float width, float height, float pivotY) where T : Component
    {
        var rect = (RectTransform)component.transform;
        rect.localPosition = new Vector3(x, y, 0);
        rect.sizeDelta = new Vector2(width, height);
        rect.pivot = new Vector2(0.5f, pivotY);
        return component;
    }

    static TMP_InputField Field(string name, Transform parent, float x, float y)
    {
        var field = Place(Add<TMP_InputField>(name, parent), x, y, 300, 50, 0.5f);
        field.gameObject.AddComponent<Image>();
        return field;
    }

    static void MenuButton(string name, Transform parent, float x, float y, UnityAction onClick)
    {
        var button = Place(Add<Button>(name, parent), x, y, 140, 60, 0.5f);
        button.gameObject.AddComponent<Image>();
        button.onClick.AddListener(onClick);
    }
}
