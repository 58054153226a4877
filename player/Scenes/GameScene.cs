// Scene Game: playing a song. NoteGenerator (on the moving note field, with BeatBarManager) under
// the gear, Judgement with its events, the combo/judge/timer UI, the gear effects, game over with
// its menu, the option handler, the card activator and card sounds, the note templates.
using UnityEngine;
using UnityEngine.Events;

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
        var gear = Pivot("Gear", canvas);
        Add<B>("GearBox", canvas).Set("gearContents", new[] { gear });

        // 씬에 놓인 기어는 Generator 가 스킨의 기어로 바꾼다
        var backPivot = Pivot("GearBackPivot", gear);
        var basePivot = Pivot("GearBasePivot", gear);
        var sceneBack = Inactive<GearBack>("GearBack", backPivot);
        var sceneBase = Inactive<GearBase>("GearBase", basePivot);

        // 음악 시간에 맞춰 내려가는 노트 판 : 노트와 박자선이 그 아래에
        var sync = Pivot("SyncPivot", gear);
        var generator = Add<G>("NoteGenerator", sync);
        var notes = Pivot("Notes", generator.transform);
        var beat = Inactive<BeatBar>("BeatBar", canvas);
        beat.Set("barLine", Add<BeatBarLine>("BarLine", beat.transform));
        var beats = generator.gameObject.AddComponent<BeatBarManager>()
            .Set("beatParent", Pivot("Beats", generator.transform))
            .Set("beatPrefab", beat);

        var single = Template<Note>("Note", canvas);
        var longNote = Template<LongNote>("LongNote", canvas);

        var judgement = Add<Judgement>("Judgement", canvas)
            .Set("onHitNote", UnityCall<JUDGE, int>(generator.OnNoteHit))
            .Set("onMissNote", UnityCall(generator.OnNoteMiss))
            .Set("onEndJudge", UnityCall(generator.OnEndJudgement));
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
            .Set("onOpenPause", UnityCall(generator.OnOpenOption))
            .Set("onClosePause", UnityCall<string>(generator.OnCloseOption));

        var seEffect = GameObject.CreatePrefab("CardSeEffect").AddComponent<CardSeEffect>();
        var cardSe = Add<S>("CardSe", canvas)
            .Set("seEffect", seEffect)
            .Set("clips", new[] { GameAssets.Clip("ActiveCard"), GameAssets.Clip("Recovery"), GameAssets.Clip("ShieldActive") });

        generator
            .Set("musicAudio", music)
            .Set("noteParent", notes)
            .Set("notePrefab", single)
            .Set("longNotePrefab", longNote)
            .Set("syncPivot", sync)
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

    // 씬에 꺼둔 채로 놓인 것 (복제용 원본, 바뀔 자리의 기어)
    static T Inactive<T>(string name, Transform parent) where T : Component
    {
        var template = Add<T>(name, parent);
        template.gameObject.SetActive(false);
        return template;
    }

    // UnityCall (TitleScene) 의 인자 있는 이벤트
    static UnityEvent<T> UnityCall<T>(UnityAction<T> call)
    {
        var e = new UnityEvent<T>();
        e.AddListener(call);
        return e;
    }

    static UnityEvent<T0, T1> UnityCall<T0, T1>(UnityAction<T0, T1> call)
    {
        var e = new UnityEvent<T0, T1>();
        e.AddListener(call);
        return e;
    }
}
