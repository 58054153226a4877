// Scene Option (additive): the options overlay. Option with its show and close clips (the close clip's
// end calls OnClose), its popups, the in-game speed label and its windows: the menu (the buttons that
// each Option.SCENE shows, in order), display, game (gear preview), sound, keys, system and data.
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
    /// Builds the whole overlay in one pass: the root with its clips and Option, then the menu,
    /// then the six windows, then the menu's buttons and per-scene lists, and finally Option's
    /// window list. A window must exist before the menu button that opens it, since Opens captures
    /// it.
    /// </summary>
    static void BuildOption()
    {
        var root = new GameObject("Option");
        // Option_Show gets no end event and isn't played automatically, since playOnShow defaults
        // to false; the added Option_Close fires OnClose at its 0.3 s end.
        Clip(AddClip(root, "Option_Show", 0.3f), "Option_Close", 0.3f, "OnClose");
        var option = root.AddComponent<Option>();
        // The popups sit under the root, so the System window can find its Popup below through
        // GetComponentInChildren.
        AddPopups(root.transform);

        var menu = Add<OptionMenu>("OptionMenu", root.transform).Set("isCloseOptionAudio", true);
        var onClose = new UnityEvent();
        // Closing the menu itself takes the same path as pressing "continue", with the same string
        // passed to OnCloseOption.
        onClose.AddListener(() => option.OnCloseOption("continue"));
        menu.Set("onClose", onClose);
        // The button's name is its command string, and that name is its key in the dictionary
        // built below.
        UIButton Command(string command) => Button<UIButton>(command, menu.transform, () => option.OnCloseOption(command));
        // 창을 열면 메뉴는 입력을 멈춤
        UIButton Opens(MenuWindow window) => Button<UIButton>(window.name, menu.transform, () =>
        {
            // SubWindow's close action re-enables the menu, so these two steps must stay paired or
            // the menu stays deaf after a window closes.
            menu.enabled = false;
            window.gameObject.SetActive(true);
        });

        // 화면 : 디스플레이 모드, 해상도, 주사율
        var display = SubWindow<MenuWindow>("Display", root.transform, menu);
        // DisplayMode and Resolution share one component type and differ only by their type value;
        // each entry gets one text, through Texts.
        display.Set("buttons", new UIButton[]
        {
            Texts(Add<OptionDisplay>("DisplayMode", display.transform).Set("type", OptionDisplay.DISPLAY_SETTING.Display), "displayTexts"),
            Texts(Add<OptionDisplay>("Resolution", display.transform).Set("type", OptionDisplay.DISPLAY_SETTING.Resolution), "displayTexts"),
            Texts(Add<OptionRefreshRate>("RefreshRate", display.transform), "rateTexts"),
        });

        // 게임 : 영상 표시, 기어 위치, 영상 밝기, 기어 밝기 (기어 미리보기)
        var gear = SubWindow<OptionGear>("GameSetting", root.transform, menu);
        var video = Texts(Add<OptionGameSetting>("VideoShow", gear.transform).Set("type", OptionGameSetting.GAME_SETTING.Video), "settingTexts");
        var position = Texts(Add<OptionGameSetting>("GearPosition", gear.transform).Set("type", OptionGameSetting.GAME_SETTING.GearPosition), "settingTexts");
        // Changes to these two settings are forwarded to the gear window, so its preview follows
        // them.
        video.Set("onChangeSettings", UnityCall(gear.OnUpdateVideoShow));
        position.Set("onChangeSettings", UnityCall(gear.OnUpdateGearPosition));
        gear.Set("buttons", new UIButton[]
        {
            video, position,
            Volumn("VideoBrightness", OptionVolumn.VOLUMN.VideoBrightness, gear.transform).Set("onChangeVolumn", UnityCall(gear.OnUpdateVideoBrightness)),
            Volumn("GearBrightness", OptionVolumn.VOLUMN.GearBrightness, gear.transform).Set("onChangeVolumn", UnityCall(gear.OnUpdateGearBrightness)),
        });
        var preview = Add<GearPreview>("GearPreview", gear.transform);
        // Each pivot gets its own "Gear" child, and the order matters: index 0 becomes
        // pivotBasement and index 1 becomes pivotBase.
        var pivots = new[] { "PivotBasement", "PivotBase" }.Select(name =>
        {
            var pivot = Pivot(name, preview.transform);
            Pivot("Gear", pivot);
            return pivot;
        }).ToArray();
        preview.Set("pivotBasement", pivots[0]).Set("pivotBase", pivots[1])
            .Set("previewNotes", Enumerable.Range(0, 4).Select(i => Add<LongNote>("PreviewNote" + i, preview.transform)).ToArray());
        gear.Set("gearPreview", preview);

        // 사운드 : 다섯 볼륨
        var sound = SubWindow<MenuWindow>("Sound", root.transform, menu);
        // Each volume object is named after its enum value, for example "Master".
        sound.Set("buttons", new[] { OptionVolumn.VOLUMN.Master, OptionVolumn.VOLUMN.BGM, OptionVolumn.VOLUMN.HIT, OptionVolumn.VOLUMN.SE, OptionVolumn.VOLUMN.Voice }
            .Select(type => (UIButton)Volumn(type.ToString(), type, sound.transform)).ToArray());

        // 키 : 네 라인, 누르면 다음 키 입력으로 변경
        var keys = SubWindow<OptionKeyManager>("KeySetting", root.transform, menu).Set("layout", MenuWindow.LAYOUT.Horizontal);
        // One Animation holds both side clips of 0.2 s, with no end events.
        var keyPopup = Clip(Clip(Add<Animation>("KeyPopup", keys.transform), "PopupSideOpen", 0.2f), "PopupSideClose", 0.2f);
        // Select's own parameter is captured, so each button keeps its index: Key2 calls
        // OnChangeKey(2).
        var keyButtons = Enumerable.Range(0, 4).Select(i => Button<OptionKey>("Key" + i, keys.transform, () => keys.OnChangeKey(i))).ToArray();
        // The same four objects fill keys and buttons, once typed as OptionKey and once as
        // UIButton.
        keys.Set("popupAnim", keyPopup).Set("keys", keyButtons).Set("buttons", keyButtons.Cast<UIButton>().ToArray());

        // 시스템 : 스토리 데이터 삭제
        var system = SubWindow<OptionSystemManager>("System", root.transform, menu).Set("popup", root.GetComponentInChildren<Popup>());
        system.Set("buttons", new[] { Button<UIButton>("RemoveStory", system.transform, system.OnSystemRemoved) });

        // 데이터 : 내보내기, 옵션 초기화, 전체 초기화
        var data = SubWindow<OptionDataExport>("Data", root.transform, menu);
        data.Set("buttons", new[]
        {
            Button<UIButton>("Export", data.transform, data.OnTryExportData),
            Button<UIButton>("RemoveSetting", data.transform, data.OnTryRemoveSetting),
            Button<UIButton>("RemoveAll", data.transform, data.OnTryRemoveAll),
        });

        // Keys are GameObject names, so two buttons with the same name would make ToDictionary
        // throw.
        var buttons = new[]
        {
            Command("continue"), Opens(display), Opens(gear), Opens(sound), Opens(keys), Opens(system), Opens(data),
            Command("timming"), Command("retry"), Command("goSelect"), Command("goStory"), Command("goTitle"), Command("exitGame"),
        }.ToDictionary(b => b.name);
        // The menu holds every button, and the scene lists below choose which ones a scene shows.
        menu.Set("buttons", buttons.Values.ToArray());

        // 씬별 메뉴 버튼 (위에서부터)
        string settings = "Display GameSetting Sound KeySetting";
        // Each entry is a space-separated list of button names, top to bottom. For Game that is
        // continue, retry, goSelect, Display, GameSetting, Sound, KeySetting, goTitle, eight in
        // all. A name with no key throws KeyNotFoundException.
        var types = new (Option.SCENE, string)[]
        {
            (Option.SCENE.Title, $"continue {settings} System Data timming"),
            (Option.SCENE.Main, $"continue {settings} System Data timming goTitle exitGame"),
            (Option.SCENE.Game, $"continue retry goSelect {settings} goTitle"),
            (Option.SCENE.Story, $"continue goStory {settings} goTitle"),
            (Option.SCENE.Editor, $"continue {settings}"),
            (Option.SCENE.Timming, $"continue {settings}"),
        };
        // TypeButton is non-public, so it is reached by reflection.
        var typeButton = typeof(OptionMenu).GetNestedType("TypeButton", BindingFlags.NonPublic);
        // The array's element type must be TypeButton itself, not object, so that it matches the
        // field it fills.
        var typeButtons = Array.CreateInstance(typeButton, types.Length);
        for (int i = 0; i < types.Length; i++)
            typeButtons.SetValue(Activator.CreateInstance(typeButton).Set("type", types[i].Item1)
                .Set("buttons", types[i].Item2.Split(' ').Select(n => buttons[n]).ToArray()), i);
        menu.Set("typeButtons", typeButtons);

        // The list puts the menu first, followed by the windows in the order the menu opens them.
        option.Set("windows", new MenuWindow[] { menu, display, gear, sound, keys, system, data })
            .Set("optionSpeed", Add<OptionSpeed>("OptionSpeed", root.transform));
    }

    // 메뉴에서 여는 창 : Escape 로 닫으면 메뉴로
    static T SubWindow<T>(string name, Transform parent, MenuWindow menu) where T : MenuWindow
    {
        var window = Add<T>(name, parent);
        // This close action undoes Opens: it hides the window and gives input back to the menu.
        OnClose(window, () =>
        {
            window.gameObject.SetActive(false);
            menu.enabled = true;
        });
        return window;
    }

    // 값을 보여주는 글자 하나
    static T Texts<T>(T button, string field) where T : Component =>
        button.Set(field, new TMP_Text[] { Add<TextMeshProUGUI>(button.name + "Text", button.transform) });

    // 볼륨, 밝기 : 0..10 칸
    static OptionVolumn Volumn(string name, OptionVolumn.VOLUMN type, Transform parent)
    {
        var volumn = Add<OptionVolumn>(name, parent).Set("type", type);
        // Ten toggles, Bar0 to Bar9, one per step.
        return volumn.Set("volumnToggles", Enumerable.Range(0, 10).Select(i => Add<Toggle>("Bar" + i, volumn.transform)).ToArray());
    }
}
