// Scene Game: playing a song. NoteGenerator (on the moving note field, with BeatBarManager) under
// the gear, Judgement with its events, the combo/judge/timer UI, the gear effects, game over with
// its menu, the option handler, the card activator and card sounds, the note templates.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;

public static partial class Game
{
    static void BuildGame() => BuildPlay<NoteGenerator, GameOver, GearBox, CardSe>("retry", "goSelect", "goTitle");

    /// <summary>
    /// The play scene: G is the scene's generator, O its game over, B its gear box, S its card sounds; the game over
    /// menu's buttons send the given close commands to the generator.
    /// </summary>
    public static G BuildPlay<G, O, B, S>(params string[] overMenu) where G : NoteGenerator where O : GameOver where B : GearBox where S : CardSe
    {
        AddPopups();
        var canvas = new GameObject("Canvas").transform;
        var gear = Child("Gear", canvas);
        Add<B>("GearBox", canvas).Set("gearContents", new[] { (RectTransform)gear });

        // 씬에 놓인 기어는 Generator 가 스킨의 기어로 바꾼다
        var backPivot = Child("GearBackPivot", gear);
        var basePivot = Child("GearBasePivot", gear);
        var sceneBack = Template<GearBack>("GearBack", backPivot);
        var sceneBase = Template<GearBase>("GearBase", basePivot);

        // 음악 시간에 맞춰 내려가는 노트 판 : 노트와 박자선이 그 아래에
        var sync = Child("SyncPivot", gear);
        var generator = Add<G>("NoteGenerator", sync);
        var notes = Child("Notes", generator.transform);
        var beat = Template<BeatBar>("BeatBar", canvas);
        beat.Set("barLine", Add<BeatBarLine>("BarLine", beat.transform));
        var beats = generator.gameObject.AddComponent<BeatBarManager>()
            .Set("beatParent", (RectTransform)Child("Beats", generator.transform))
            .Set("beatPrefab", beat);

        var single = Template<Note>("Note", canvas);
        single.rectTransform = (RectTransform)single.transform;
        var longNote = Template<LongNote>("LongNote", canvas);
        longNote.rectTransform = (RectTransform)longNote.transform;

        var judgement = Add<Judgement>("Judgement", canvas)
            .Set("onHitNote", Listener<JUDGE, int>(generator.OnNoteHit))
            .Set("onMissNote", Listener(generator.OnNoteMiss))
            .Set("onEndJudge", Listener(generator.OnEndJudgement));
        Add<ComboUI>("ComboUI", canvas);
        Add<JudgeUI>("JudgeUI", canvas).Set("judgeColors", new JudgeUI.JudgeColor[(int)JUDGE.None]);
        Add<GameTimer>("GameTimer", canvas);

        var music = Add<AudioSource>("MusicAudio", canvas);
        music.playOnAwake = false;
        Add<GearEffecter>("GearEffecter", canvas)
            .Set("fullComboClip", GameAssets.Clip("fullcombo"))
            .Set("bgm", music);

        // 게임 오버 : 메뉴의 버튼은 옵션을 닫을 때와 같은 명령을 보낸다
        var over = Add<O>("GameOver", canvas);
        var menu = Add<MenuWindow>("GameOverMenu", over.transform);
        var buttons = new UIButton[overMenu.Length];
        for (int i = 0; i < buttons.Length; i++)
        {
            string command = overMenu[i];
            buttons[i] = Button<UIButton>(command, menu.transform, () => generator.OnCloseOption(command));
        }
        menu.Set("buttons", buttons);
        over.Set("menuWindow", menu.gameObject);

        Add<OptionHandler>("OptionHandler", canvas)
            .Set("optionType", Option.SCENE.Game)
            .Set("onOpenPause", Listener(generator.OnOpenOption))
            .Set("onClosePause", Listener<string>(generator.OnCloseOption));

        var seEffect = GameObject.CreatePrefab("CardSeEffect").AddComponent<CardSeEffect>();
        var cardSe = Add<S>("CardSe", canvas)
            .Set("seEffect", seEffect)
            .Set("clips", new[] { GameAssets.Clip("ActiveCard"), GameAssets.Clip("Recovery"), GameAssets.Clip("ShieldActive") });

        generator
            .Set("musicAudio", music)
            .Set("noteParent", notes)
            .Set("notePrefab", single)
            .Set("longNotePrefab", longNote)
            .Set("syncPivot", (RectTransform)sync)
            .Set("beatManager", beats)
            .Set("gearBackPivot", backPivot)
            .Set("gearBack", sceneBack)
            .Set("gearBasePivot", basePivot)
            .Set("gearBase", sceneBase)
            .Set("judgement", judgement)
            .Set("gameOver", over)
            .Set("cardActivator", Add<CardActivator>("CardActivator", canvas))
            .Set("cardSe", cardSe);
        return generator;
    }

    static Transform Child(string name, Transform parent)
    {
        var child = new GameObject(name).transform;
        child.SetParent(parent, false);
        return child;
    }

    // 씬에 꺼둔 채로 놓인 복제용 원본
    static T Template<T>(string name, Transform parent) where T : Component
    {
        var template = Add<T>(name, parent);
        template.gameObject.SetActive(false);
        return template;
    }

    static UnityEvent Listener(UnityAction call)
    {
        var e = new UnityEvent();
        e.AddListener(call);
        return e;
    }

    static UnityEvent<T> Listener<T>(UnityAction<T> call)
    {
        var e = new UnityEvent<T>();
        e.AddListener(call);
        return e;
    }

    static UnityEvent<T0, T1> Listener<T0, T1>(UnityAction<T0, T1> call)
    {
        var e = new UnityEvent<T0, T1>();
        e.AddListener(call);
        return e;
    }
}
