// Scene StoryMain: the story campaign's stage map and briefing. StoryMain with its dialogue, stage map
// and credits prefabs, the briefing (music info, HP, member talk, card panel, tutorials), the option
// handler, the loading panels and the screen mask whose clip starts the loading.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static partial class Game
{
    static void BuildStoryMain()
    {
        AddPopups();
        var main = Add<StoryMain>("StoryMain");

        // 여는 애니메이션이 끝나면 입력을 받음, 화면 가림 애니메이션 끝에 로딩 시작
        AddClip(main.gameObject, "StoryMainOpen", 1f, "OnEndFadeIn", true);
        var screenMask = AddClip(main.gameObject, "ScreenMask", 0.5f, "OnLoading");

        Add<OptionHandler>("OptionHandler").Set("optionType", Option.SCENE.Story).Set("onClosePause", UnityCall<string>(main.OnCloseOption));

        Add<MainLoading>("MainLoading").Set("panel", LoadingPanel("MainLoadingPanel"));
        Add<LoadingFader>("LoadingFader").Set("panel", LoadingPanel("LoadingFaderPanel"));

        var info = Add<StoryMusicInfo>("MusicInfo", main.transform)
            .Set("modeToggles", Enumerable.Range(0, (int)MODE.None).Select(i => Add<ModeToggle>("ModeToggle" + i, main.transform)).ToArray())
            .Set("rankSprites", Enumerable.Range(0, (int)RANK.Mark + 1).Select(i => GameAssets.Blank(((RANK)i).ToString())).ToArray());

        var cardPanel = Add<CardPanel>("CardPanel", main.transform);
        var cards = Pivot("Cards", cardPanel.transform).gameObject;
        cardPanel.Set("panel", cards).Set("cardParent", cards.transform).Set("cardPrefab", CardPrefab());

        main.Set("musicInfo", info)
            .Set("screenMaskAnim", screenMask)
            .Set("talkerPrefab", StoryTalkerPrefab())
            .Set("flowerPrefab", StageFlowerPrefab())
            .Set("creditPrefab", CreditPrefab())
            .Set("talkSprites", Enumerable.Range(0, (int)STORY_CATEGORY.WAKGOOD + 1).Select(i => GameAssets.Blank("talk" + i)).ToArray())
            .Set("talkAnim", Add<TextAnimation>("TalkAnim", main.transform))
            .Set("storyLife", Add<StoryLifePanel>("StoryLife", main.transform).Set("storyBundle", GameAssets.story))
            .Set("cardPanel", cardPanel)
            .Set("mainTutorial", Tutorial("MainTutorial", 2))
            .Set("bossTutorial", Tutorial("BossTutorial", 1))
            .Set("plusTutorial", Tutorial("PlusTutorial", 1))
            .Set("hellTutorial", Tutorial("HellTutorial", 1))
            .Set("waveImages", Enumerable.Range(0, 6).Select(i => new GameObject("Wave" + i)).ToArray());
    }

    static LoadingPanel LoadingPanel(string name) => Add<LoadingPanel>(name).Set("levelPanel", Add<LevelPanel>("LevelPanel"));

    static EquipCardObject CardPrefab() => GameObject.CreatePrefab("EquipCard").AddComponent<EquipCardObject>();

    // 한 장씩 Return 으로 넘기는 안내 (처음엔 꺼져 있음)
    static StoryTutorial Tutorial(string name, int pages)
    {
        var tutorial = Add<StoryTutorial>(name);
        tutorial.Set("seEffectPrefab", GameObject.CreatePrefab("TutorialSe").AddComponent<SeEffect>())
            .Set("panels", Enumerable.Range(0, pages).Select(i => new GameObject(name + "Page" + i)).ToArray());
        tutorial.gameObject.SetActive(false);
        return tutorial;
    }

    /// <summary>
    /// The dialogue prefab: background, name, typed text and two portraits (each with its Image and
    /// Animation), left and right.
    /// </summary>
    static StoryTalker StoryTalkerPrefab()
    {
        var talker = GameObject.CreatePrefab("StoryTalker").AddComponent<StoryTalker>();
        StoryCharactor Charactor(string name, bool isLeft, float x)
        {
            var charactor = Add<StoryCharactor>(name, talker.transform).Set("isLeft", isLeft)
                .Set("talkColor", Color.white).Set("untalkColor", new Color(0.5f, 0.5f, 0.5f));
            charactor.gameObject.AddComponent<Image>();
            charactor.gameObject.AddComponent<Animation>();
            charactor.transform.localPosition = new Vector3(x, 0, 0);
            return charactor;
        }
        return talker.Set("textAnim", Add<TextAnimation>("TextAnim", talker.transform))
            .Set("leftCharactor", Charactor("LeftCharactor", true, -400))
            .Set("rightCharactor", Charactor("RightCharactor", false, 400));
    }

    /// <summary>
    /// The stage map prefab: six stage nodes with their clear and start clips, the hidden node and
    /// the member pictures f&lt;key&gt;01 (open) and f&lt;key&gt;02 (defeated).
    /// </summary>
    static StageFlower StageFlowerPrefab()
    {
        var flower = GameObject.CreatePrefab("StageFlower").AddComponent<StageFlower>();
        StageFlowPanel Panel(string name)
        {
            var panel = Add<StageFlowPanel>(name, flower.transform);
            return panel.Set("anim", Clip(AddClip(panel.gameObject, "StageClear", 1f), "StageStart", 1f));
        }
        var keys = Enumerable.Range(0, (int)STORY_CATEGORY.WAKGOOD + 1).Select(i => ((STORY_CATEGORY)i).ToKey());
        return flower.Set("bundle", GameAssets.story)
            .Set("memberSprites", keys.SelectMany(k => new[] { GameAssets.Blank($"f{k}01"), GameAssets.Blank($"f{k}02") }).ToArray())
            .Set("flowPanels", Enumerable.Range(0, 6).Select(i => Panel("Stage" + i)).ToArray())
            .Set("hiddenPanel", Panel("HiddenStage"));
    }

    // 엔딩 크레딧 : 글 높이만큼 올라간 뒤 Return. StoryMain 이 StartCredit 을 부르므로 Start 는 꺼둠
    // (켜 두면 크레딧이 두 번 돌고, 두 번째 FadeOut 이 StoryMain 이 기다리는 첫 번째를 끊는다)
    static EndingCredit CreditPrefab()
    {
        var credit = GameObject.CreatePrefab("EndingCredit").AddComponent<EndingCredit>();
        credit.enabled = false;
        var text = new GameObject("CreditText").AddComponent<RectTransform>();
        text.SetParent(credit.transform, false);
        text.sizeDelta = new Vector2(0, 160);
        return credit.Set("textRect", text);
    }
}
