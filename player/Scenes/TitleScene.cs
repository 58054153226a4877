// Scene Title: TitleManager with its three menu panels (main menu, story, difficulty), the credits
// window and the popups.
using UnityEngine;
using UnityEngine.Events;

public static partial class Game
{
    static void BuildTitle()
    {
        AddPopups();
        var title = Add<TitleManager>("TitleManager");
        var menu = new GameObject("Menu").transform;
        menu.SetParent(title.transform, false);

        var panel1 = Add<MenuWindow>("MenuPanel1", menu);
        var panel2 = Add<MenuWindow>("MenuPanel2", menu);
        var panel3 = Add<MainDifficult>("MenuPanel3", menu);
        var develop = Add<DevelopWindow>("DevelopWindow", title.transform);
        develop.gameObject.SetActive(false);

        // 메인 메뉴 : 스토리, 일반 모드, 옵션, 크레딧, 종료
        panel1.Set("buttons", new[]
        {
            Button<UIButton>("Story", panel1.transform, () => Open(panel1, panel2)),
            Button<UIButton>("Normal", panel1.transform, title.PlayNormalMode),
            Button<UIButton>("Option", panel1.transform, title.OpenOption),
            Button<UIButton>("Credit", panel1.transform, title.OpenCredit),
            Button<UIButton>("Exit", panel1.transform, title.ExitGame),
        });

        // 스토리 : 새로 시작, 이어하기
        var continueButton = Button<UIButton>("Continue", panel2.transform, title.PlayStoryContinue);
        panel2.Set("buttons", new[] { Button<UIButton>("New", panel2.transform, () => Open(panel2, panel3)), continueButton });
        OnClose(panel2, panel1);

        // 난이도
        var difficults = new UIButton[5];
        for (int i = 0; i < difficults.Length; i++)
        {
            int index = i;
            difficults[i] = Button<TitleButtonDifficult>(((STORY_DIFFICULT)i).ToString(), panel3.transform, () => title.PlayStoryNew(index));
        }
        panel3.Set("buttons", difficults);
        OnClose(panel3, panel2);

        title.Set("storyBundle", GameAssets.story)
            .Set("userRecord", GameAssets.userRecord)
            .Set("menuPanel1", panel1)
            .Set("menuPanel2", panel2)
            .Set("menuPanel3", panel3)
            .Set("developWindow", develop)
            .Set("continueButton", continueButton);
    }

    static T Button<T>(string name, Transform parent, UnityAction onSubmit) where T : UIButton
    {
        var button = Add<T>(name, parent);
        var submit = new UnityEvent();
        submit.AddListener(onSubmit);
        return button.Set("onSubmit", submit);
    }

    // 하위 메뉴 열기 : 위 메뉴는 입력을 멈춤
    static void Open(MenuWindow from, MenuWindow to)
    {
        from.enabled = false;
        to.gameObject.SetActive(true);
    }

    // Escape 로 닫으면 위 메뉴로
    static void OnClose(MenuWindow window, MenuWindow back)
    {
        var close = new UnityEvent();
        close.AddListener(() =>
        {
            window.gameObject.SetActive(false);
            back.enabled = true;
        });
        window.Set("onClose", close);
    }
}
