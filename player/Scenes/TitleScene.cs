// Scene Title: TitleManager with its intro animation, the press-key label, the name window, the
// three menu panels (main menu, story, difficulty), the credits window, the background and tips,
// and the popups.
using TMPro;
using UnityEngine;
using UnityEngine.Events;

public static partial class Game
{
    static readonly string[] titleTips =
    {
        "타이틀에서 Tab 키를 누르면 패치 노트를 볼 수 있습니다.",
        "곡 선택에서 1, 2 키로 노트 속도를 바꿀 수 있습니다.",
        "곡 선택에서 F1 키를 누르면 튜토리얼을 다시 볼 수 있습니다.",
        "곡 선택에서 Ctrl 키는 옷장, Space 키는 카드 장착입니다.",
        "곡 선택에서 F8 키로 즐겨찾기에 넣을 수 있습니다.",
    };

    /// <summary>
    /// Builds the title scene's object tree. Popups come first, then the TitleManager with its
    /// intro clip, the background, the name window, three menu panels, and the credits. All of it
    /// is wired into the TitleManager at the end.
    /// </summary>
    static void BuildTitle()
    {
        AddPopups();
        var title = Add<TitleManager>("TitleManager");
        // 인트로 애니메이션 끝에서 OnStartTitle : 이름이 없으면 닉네임 창, 그 뒤 아무 키나 누르면 메뉴
        AddClip(title.gameObject, "TitleIntro", 1f, nameof(TitleManager.OnStartTitle), true);
        var press = Pivot("PressAnyKey", title.transform).gameObject;
        var menu = Pivot("Menu", title.transform).gameObject;

        var back = Add<RandomBack>("RandomBack", title.transform);
        // The tips are cloned, so the background component gets its own array instead of sharing
        // the static one.
        back.Set("sprites", new[] { GameAssets.Blank("title_back0"), GameAssets.Blank("title_back1"), GameAssets.Blank("title_back2") })
            .Set("tips", (string[])titleTips.Clone());

        var nickName = Add<NickName>("NickName");
        var namePanel = new GameObject("NickNamePanel");
        namePanel.transform.SetParent(nickName.transform, false);
        nickName.Set("panel", namePanel).Set("inputField", Add<TMP_InputField>("InputField", namePanel.transform));

        // The three panels are siblings under the menu object. Open switches between them so only
        // one is active at a time.
        var panel1 = Add<MenuWindow>("MenuPanel1", menu.transform);
        var panel2 = Add<MenuWindow>("MenuPanel2", menu.transform);
        var panel3 = Add<MainDifficult>("MenuPanel3", menu.transform);

        // 메인 메뉴 : 스토리, 일반 모드, 옵션, 크레딧, 종료 (TitleIndex 0 = 스토리, 1 = 일반)
        panel1.Set("buttons", new[]
        {
            Button<UIButton>("Story", panel1.transform, () => Open(panel1, panel2)),
            Button<UIButton>("Normal", panel1.transform, title.PlayNormalMode),
            Button<UIButton>("Option", panel1.transform, title.OpenOption),
            Button<UIButton>("Credit", panel1.transform, title.OpenCredit),
            Button<UIButton>("Exit", panel1.transform, title.ExitGame),
        });

        // 스토리 : 새로 시작, 이어하기 (버튼 순서는 형제 순서)
        var newButton = Button<UIButton>("New", panel2.transform, () => Open(panel2, panel3));
        var continueButton = Button<UIButton>("Continue", panel2.transform, title.PlayStoryContinue);
        panel2.Set("buttons", new[] { newButton, continueButton });
        OnClose(panel2, () => Open(panel2, panel1));

        // 난이도 : 고르면 그 난이도 설명만 보임
        var difficults = new UIButton[5];
        var texts = new GameObject[difficults.Length];
        for (int i = 0; i < difficults.Length; i++)
        {
            // The loop variable is copied because every lambda would otherwise capture the same i
            // and see its final value, 5.
            int index = i;
            // Each text object is named from the enum, so i = 0 gives "EasyText". Its index
            // matches the button with the same index, which lets OnSelectedText(index) pick the
            // right description.
            texts[i] = new GameObject(((STORY_DIFFICULT)i) + "Text");
            texts[i].transform.SetParent(panel3.transform, false);
            // Clicking a difficulty starts a new story at that difficulty's index, from 0 (Easy)
            // to 4 (Hell).
            difficults[i] = Button<TitleButtonDifficult>(((STORY_DIFFICULT)i).ToString(), panel3.transform, () => title.PlayStoryNew(index));
            difficults[i].Set("onSelected", UnityCall(() => panel3.OnSelectedText(index)));
        }
        panel3.Set("buttons", difficults).Set("texts", texts);
        OnClose(panel3, () => Open(panel3, panel2));

        var develop = BuildCredits(title);

        title.Set("storyBundle", GameAssets.story)
            .Set("userRecord", GameAssets.userRecord)
            .Set("pressObject", press)
            .Set("menuObject", menu)
            .Set("menuPanel1", panel1)
            .Set("menuPanel2", panel2)
            .Set("menuPanel3", panel3)
            .Set("developWindow", develop)
            .Set("continueButton", continueButton);
    }

    // 크레딧 : 24 명, 8 x 3 격자. 두 명은 세 번 누르면 그림과 목소리가 바뀜
    static DevelopWindow BuildCredits(TitleManager title)
    {
        var develop = Add<DevelopWindow>("DevelopWindow", title.transform);
        // The credits window starts hidden and is shown only when the menu opens it.
        develop.gameObject.SetActive(false);
        var talk = Add<TextAnimation>("TalkText", develop.transform);
        var developers = new Developer[24];
        for (int i = 0; i < developers.Length; i++)
        {
            // The "00" format pads the number, so the names run Member01 through Member24.
            var name = $"Member{i + 1:00}";
            var dev = Add<Developer>(name, develop.transform);
            var nameText = Add<TextMeshProUGUI>("Name", dev.transform);
            nameText.text = name;
            dev.Set("onSubmit", UnityCall(dev.OnSelectDeveloper)).Set("nameText", nameText);
            // Only the first two members get a voice source and a swap sprite, looked up by the
            // lowercased name, for example "member01_voice" and "member01_change".
            if (i < 2)
            {
                var voice = dev.gameObject.AddComponent<AudioSource>();
                voice.clip = GameAssets.Clip(name.ToLower() + "_voice");
                dev.Set("changeSprite", GameAssets.Blank(name.ToLower() + "_change")).Set("voiceFx", voice);
            }
            developers[i] = dev;
        }
        // Eight columns for 24 entries give a 3-row grid. The same array serves both as the
        // navigable buttons and as the developer list.
        develop.Set("layout", MenuWindow.LAYOUT.Grid).Set("layoutColumn", 8)
            .Set("buttons", developers).Set("developers", developers).Set("textAnim", talk);
        OnClose(develop, () =>
        {
            // Closing hides the window first and then tells the TitleManager that credits have
            // closed.
            develop.gameObject.SetActive(false);
            title.OnCloseCredit();
        });
        return develop;
    }

    static T Button<T>(string name, Transform parent, UnityAction onSubmit) where T : UIButton
    {
        // Adds a button component of type T and gives it a click event with a single listener.
        return Add<T>(name, parent).Set("onSubmit", UnityCall(onSubmit));
    }

    static UnityEvent UnityCall(UnityAction action)
    {
        // Wraps one action in a new UnityEvent, which is how actions are passed to the component
        // fields set above.
        var e = new UnityEvent();
        e.AddListener(action);
        return e;
    }

    // 다른 패널로 : 한 번에 한 패널만 보임
    static void Open(MenuWindow from, MenuWindow to)
    {
        from.gameObject.SetActive(false);
        to.gameObject.SetActive(true);
    }

    // Escape 로 닫기
    static void OnClose(MenuWindow window, UnityAction close) => window.Set("onClose", UnityCall(close));
}
