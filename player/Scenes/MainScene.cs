// Scene Main: the song select (MainMusicLister) with its panels: the scrolling bars, categories,
// info panel, sort, random level range, closet, card equip, user icons, tutorial, the option
// handler and the loading screen.
using System;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static partial class Game
{
    /// <summary>
    /// Count of MainMusicBar objects built; the view's height is derived from it as well.
    /// </summary>
    const int MAIN_BARS = 9;
    /// <summary>
    /// Vertical step between bars: with 9 bars the view is 85 × 8 + 40 = 720 high.
    /// </summary>
    const float MAIN_BAR_OFFSET = 85f;

    /// <summary>
    /// Builds every panel under the lister or root and hands each to the lister through Set, so the
    /// lister reaches them only through those fields. The random-level, closet, equip, sort and
    /// icon panels and the tutorial are switched off once built and wait to be opened.
    /// </summary>
    static void BuildMain()
    {
        // 목록 : 먼저 만들어 패널들보다 먼저 Update 되게 한다 (패널을 닫는 키가 목록에 가지 않게)
        var lister = Add<MainMusicLister>("MainMusicLister");
        var root = lister.transform;

        // 재생 시 화면 가림 (OnLoading), 씬 시작 페이드인이 끝나면 입력을 연다 (OnEndFadeIn)
        var mask = lister.gameObject.AddComponent<Animation>();
        // mask is not set to play by itself; it is handed to the lister as screenMaskAnim and
        // played from there.
        Clip(mask, "ScreenMask", 0.5f, "OnLoading");
        var intro = lister.gameObject.AddComponent<Animation>();
        Clip(intro, "MainFadeIn", 1f, "OnEndFadeIn");
        intro.playAutomatically = true;

        // 곡 막대 : 선택은 위에서 다섯 번째, 보이는 칸은 막대 수만큼
        var view = Pivot("MusicView", root);
        // Width 800; the height spans the centres of the first and last bar plus 40.
        view.sizeDelta = new Vector2(800f, MAIN_BAR_OFFSET * (MAIN_BARS - 1) + 40f);
        var barRect = Pivot("MusicBars", view);
        var bars = new MainMusicBar[MAIN_BARS];
        for (int i = 0; i < bars.Length; i++)
        {
            bars[i] = Add<MainMusicBar>("MusicBar" + i, barRect);
            // One MainRecordRank per MODE value below None. RankSprites builds fresh sprites on
            // each call, so no two ranks share them.
            bars[i].Set("recordRanks", Enumerable.Range(0, (int)MODE.None)
                .Select(m => Add<MainRecordRank>("Rank" + (MODE)m, bars[i].transform).Set("rankSprites", RankSprites())).ToArray());
        }

        // Eight categories, named by NORMAL_CATEGORY values 0..7.
        var categorys = Enumerable.Range(0, 8).Select(i => Add<MainCategory>("Category" + (NORMAL_CATEGORY)i, root)).ToArray();

        // The Level and MinsuLevel toggles are children of root, not of info, while the mode
        // toggles on the next statement are children of info.
        var info = Add<MainMusicInfo>("MusicInfo", root)
            .Set("rankSprites", RankSprites())
            .Set("levelToggles", MainToggles("Level", 15, root))
            .Set("minsuLevelToggles", MainToggles("MinsuLevel", 10, root));
        info.Set("modeToggles", Enumerable.Range(0, (int)MODE.None).Select(m => Add<ModeToggle>("Mode" + (MODE)m, info.transform)).ToArray());

        // 첫 방문 튜토리얼 : 단계 2/4/5/6 에서 옷장과 카드 창을 열고 닫는다
        var tutorialEvent = new UnityEvent<int>();
        // Carries the tutorial's step number to lister.TutorialEvent.
        tutorialEvent.AddListener(lister.TutorialEvent);
        var se = GameObject.CreatePrefab("SeEffect");
        // The AudioSource goes onto the prefab before its SeEffect, so it is already on the object
        // when SeEffect is added.
        se.AddComponent<AudioSource>();
        var tutorial = Add<StoryTutorial>("NormalTutorial", root);
        tutorial.Set("seEffectPrefab", se.AddComponent<SeEffect>())
            .Set("panels", Enumerable.Range(0, 8).Select(i => Pivot("TutorialPanel" + i, tutorial.transform).gameObject).ToArray())
            .Set("tutorialEvent", tutorialEvent);
        // Starts inactive; the lister holds it as normalTutorial.
        tutorial.gameObject.SetActive(false);

        lister.Set("barRect", barRect)
            .Set("viewRect", view)
            .Set("slider", Add<CustomSlider>("Slider", root))
            .Set("bars", bars)
            .Set("categorys", categorys)
            .Set("normalTutorial", tutorial)
            .Set("randomLevel", MainRandom(root))
            .Set("closetManager", MainCloset(lister))
            .Set("equipManager", MainEquip(root))
            .Set("sortManager", MainSortPanel(root))
            .Set("iconManager", MainIcons(root))
            .Set("musicInfo", info)
            .Set("screenMaskAnim", mask);

        Add<UserInfo>("UserInfo");
        var closeOption = new UnityEvent<string>();
        closeOption.AddListener(lister.OnCloseOption);
        // Only the close event is wired here; unlike the Game scene's handler, no open-pause event
        // is set.
        Add<OptionHandler>("OptionHandler").Set("optionType", Option.SCENE.Main).Set("onClosePause", closeOption);

        var fader = Add<LoadingFader>("LoadingFader");
        // The fader and the loading screen each get their own LoadingPanel built under themselves,
        // not a shared one.
        fader.Set("panel", MainLoadingPanel(fader.transform));
        var loading = Add<MainLoading>("MainLoading");
        loading.Set("panel", MainLoadingPanel(loading.transform));

        AddPopups();
        Add<NickName>("NickName");
    }

    // 랜덤 곡 레벨 구간 : 최소, 최대 버튼 (좌우로 조절, Enter 는 ClosePanel), Esc 로도 닫는다
    static MainRandomLevel MainRandom(Transform root)
    {
        var random = Add<MainRandomLevel>("RandomLevel", root);
        // This is value 1 of MainRandomButton's non-public nested TYPE, reached by reflection
        // because the type cannot be named here. Min keeps its default type. If TYPE is renamed or
        // made public, GetNestedType returns null and Enum.ToObject throws.
        var maxType = Enum.ToObject(typeof(MainRandomButton).GetNestedType("TYPE", BindingFlags.NonPublic), 1);
        // 25 level toggles, children of the panel itself.
        random.Set("levelToggles", MainToggles("RandomLevel", 25, random.transform))
            .Set("buttons", new UIButton[]
            {
                Add<MainRandomButton>("Min", random.transform).Set("onSubmit", UnityCall(random.ClosePanel)),
                Add<MainRandomButton>("Max", random.transform).Set("type", maxType).Set("onSubmit", UnityCall(random.ClosePanel)),
            })
            .Set("onClose", UnityCall(() => random.gameObject.SetActive(false)));
        random.gameObject.SetActive(false);
        return random;
    }

    // 옷장 : 플레이 옵션 줄 다섯 개, 타격음 줄과 스킨 줄, 스킨 미리보기 (여덟 스킨의 기어)
    // 닫으면 저장하고 곡 정보가 바뀐 모드를 보인다
    static ClosetManager MainCloset(MainMusicLister lister)
    {
        var closet = Add<ClosetManager>("Closet", lister.transform);
        // Uses whatever Animation is already on the closet's object, since none is added here.
        // Both clips go onto it, 0.3 s each, and the closing one calls OnEndClose.
        var anim = closet.GetComponent<Animation>();
        Clip(anim, "OpenCloset", 0.3f);
        Clip(anim, "CloseCloset", 0.3f, "OnEndClose");

        var preview = Add<GearPreview>("GearPreview", closet.transform);
        preview.Set("pivotBasement", MainPivot("PivotBasement", preview.transform))
            .Set("pivotBase", MainPivot("PivotBase", preview.transform))
            .Set("previewNotes", Enumerable.Range(0, 4).Select(i => Add<LongNote>("PreviewNote" + i, preview.transform)).ToArray());

        // One item prefab is shared by the HIT and SKIN rows, and both rows also get the same
        // preview.
        var item = GameObject.CreatePrefab("IconItemCloset").AddComponent<IconItemCloset>();
        UIButton Row(ICON_TYPE type) => Add<ClosetIconManager>(type + "Row", closet.transform)
            .Set("type", type).Set("itemPrefab", item).Set("preview", preview);
        UIButton OptionRow(CLOSET_OPTION type) => Add<ClosetOptionManager>(type + "Row", closet.transform)
            .Set("type", type).Set("preview", preview);

        var onClose = UnityCall(closet.OnCloseCloset);
        // Listeners run in the order added: OnCloseCloset first, then OnUpdateModeSetting.
        onClose.AddListener(lister.OnUpdateModeSetting);
        closet.Set("gearPreveiw", preview)
            .Set("buttons", new[] { OptionRow(CLOSET_OPTION.MODE), OptionRow(CLOSET_OPTION.PATTERN), OptionRow(CLOSET_OPTION.RATE),
                OptionRow(CLOSET_OPTION.CIRCLE_NOTE), OptionRow(CLOSET_OPTION.CHARACTER), Row(ICON_TYPE.HIT), Row(ICON_TYPE.SKIN) })
            .Set("onClose", onClose);
        closet.gameObject.SetActive(false);
        return closet;
    }

    // 카드 장착 : 모드 버튼 4개 (첫 줄), 카드 8장 (아래 두 줄), 장착한 카드 3칸
    static EquipManager MainEquip(Transform root)
    {
        var equip = Add<EquipManager>("Equip", root);
        var anim = equip.GetComponent<Animation>();
        Clip(anim, "OpenEquip", 0.3f);
        Clip(anim, "CloseEquip", 0.3f, "OnEndClose");

        var modes = Enumerable.Range(0, (int)MODE.None).Select(i =>
        {
            var button = Add<EquipModeButton>("EquipMode" + (MODE)i, equip.transform);
            // i is the Select lambda's parameter, so each button calls OnSubmitMode with its own
            // index rather than a shared final value.
            return button.Set("onSubmit", UnityCall(() => equip.OnSubmitMode(i)));
        }).ToArray();
        var cards = Enumerable.Range(0, 8).Select(i =>
        {
            var button = Add<UIButtonSelected>("EquipCard" + i, equip.transform)
                .Set("onSubmit", UnityCall(() => equip.OnEquipCard(i)))
                .Set("onSelected", UnityCall(() => equip.OnSelectedCard(i)));
            return button;
        }).ToArray();

        // listCards are added onto the card buttons' own objects, so listCards[i] and card button
        // i share one GameObject. buttons lists modes before cards. With four modes, card i sits
        // at index 4 + i, and a 4-column grid puts it in row 1 + i / 4, column i % 4; card 5 is in
        // row 2, column 1.
        equip.Set("showCard", Add<EquipCardObject>("ShowCard", equip.transform))
            .Set("equipCards", Enumerable.Range(0, 3).Select(i => Add<EquipCardObject>("Equiped" + i, equip.transform)).ToArray())
            .Set("listCards", cards.Select(c => c.gameObject.AddComponent<EquipCardObject>()).ToArray())
            .Set("modeButtons", modes)
            .Set("buttons", modes.Concat<UIButton>(cards).ToArray())
            .Set("layout", MenuWindow.LAYOUT.Grid)
            .Set("layoutColumn", 4)
            .Set("onClose", UnityCall(equip.OnCloseEquip));
        equip.gameObject.SetActive(false);
        return equip;
    }

    // 정렬 : 여덟 가지 정렬 버튼, 닫는 애니메이션 끝에 OnEndCloseAnim
    static MainSort MainSortPanel(Transform root)
    {
        var sort = Add<MainSort>("Sort", root);
        var anim = sort.gameObject.AddComponent<Animation>();
        Clip(anim, "CenterPanelClose", 0.2f, "OnEndCloseAnim");
        sort.Set("anim", anim)
            .Set("buttons", Enumerable.Range(0, 8).Select(i =>
            {
                var button = Add<MainSortButton>("Sort" + i, sort.transform);
                // The cast makes Select yield UIButton, so the result fits the buttons array.
                return (UIButton)button.Set("titleTexts", new TMP_Text[] { Add<TextMeshProUGUI>("Title", button.transform) });
            }).ToArray())
            .Set("onClose", UnityCall(sort.Close));
        sort.gameObject.SetActive(false);
        return sort;
    }

    // 유저 아이콘 : 아이콘 버튼은 열 때 만들어진다 (Enter 로 장착), F2 는 닉네임 창
    static IconManager MainIcons(Transform root)
    {
        var icons = Add<IconManager>("Icons", root);
        var anim = icons.gameObject.AddComponent<Animation>();
        // The same 0.2 s CenterPanelClose clip as the sort panel, on its own Animation.
        Clip(anim, "CenterPanelClose", 0.2f, "OnEndCloseAnim");

        var item = GameObject.CreatePrefab("IconItem").AddComponent<IconItem>();
        item.Set("onSubmit", UnityCall(item.OnEquipIcon));
        icons.Set("itemParent", Pivot("IconItems", icons.transform))
            .Set("itemPrefab", item)
            .Set("layout", MenuWindow.LAYOUT.Grid)
            .Set("layoutColumn", 4)
            .Set("onClose", UnityCall(icons.Close));
        icons.gameObject.SetActive(false);
        return icons;
    }

    // 곡 정보와 진행 막대, 레벨, 모드 표시 8개 (일반 4, 플러스 4)
    static LoadingPanel MainLoadingPanel(Transform parent)
    {
        var panel = Add<LoadingPanel>("LoadingPanel", parent);
        // Eight mode panels, 0..7, each an empty pivot.
        return panel.Set("levelPanel", Add<LevelPanel>("LevelPanel", panel.transform))
            .Set("modePanels", Enumerable.Range(0, 8).Select(i => Pivot("ModePanel" + i, panel.transform).gameObject).ToArray());
    }

    /// <summary>
    /// One sprite per RANK value below Mark, named by that value; each call makes new sprites.
    /// </summary>
    static Sprite[] RankSprites() => Enumerable.Range(0, (int)RANK.Mark).Select(i => GameAssets.Blank(((RANK)i).ToString())).ToArray();

    /// <summary>
    /// Toggles are named name plus index: MainToggles("Level", 15, root) gives Level0..Level14.
    /// </summary>
    static Toggle[] MainToggles(string name, int count, Transform parent) =>
        Enumerable.Range(0, count).Select(i => Add<Toggle>(name + i, parent)).ToArray();

    // 미리보기 기어가 들어갈 자리 : 첫 자식은 GearPreview 가 지운다
    static RectTransform MainPivot(string name, Transform parent)
    {
        var pivot = Pivot(name, parent);
        Pivot("Placeholder", pivot);
        return pivot;
    }
}
