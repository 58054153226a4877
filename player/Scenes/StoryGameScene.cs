// Scene StoryGame: playing a story stage. The Game scene's parts (BuildPlay) with StoryGenerator,
// StoryGameOver and StoryGearBox; the boss skill banner, the boss effects (StorySE with Lilpa's
// mute, Jururu's blind and Jingburger's skill), the story popup, and the run-over screen of Hell.
using UnityEngine;

public static partial class Game
{
    static void BuildStoryGame()
    {
        var generator = BuildPlay<StoryGenerator, StoryGameOver, StoryGearBox, StorySE>("goStory");
        var canvas = generator.transform.root;

        // 보스 스킬 배너 : 방해 클립은 OnJammer 로 왁초 효과
        var bossSkill = Add<BossSkillActive>("BossSkill", canvas);
        var bossAnim = AddClip(bossSkill.gameObject, "BossSkillActive", 2f);
        var jammer = new AnimationClip("BossSkillJammer", 2f);
        jammer.AddEvent(new AnimationEvent { time = 1f, functionName = "OnJammer" });
        bossAnim.AddClip(jammer, "BossSkillJammer");
        bossSkill.Set("anim", bossAnim);
        generator.Set("bossSkill", bossSkill);

        // 보스 효과 : 켜질 때 나타나는 징버거 스킬, 릴파와 주르르
        var burger = Add<BurgerSkill>("BurgerFx", canvas);
        var burgerAnim = AddClip(burger.gameObject, "JingburgerSkill", 1.5f, "PlayFx", true);
        burgerAnim["JingburgerSkill"].clip.AddEvent(new AnimationEvent { time = 0.5f, functionName = "PlayAudio" });
        burger.Set("anim", burgerAnim).gameObject.SetActive(false);
        var lilpa = Add<LilpaSkill>("LilpaSkill", canvas);
        lilpa.gameObject.SetActive(false);
        var jururu = Add<JururuBlind>("JururuBlind", canvas);
        jururu.Set("anim", AddClip(jururu.gameObject, "JururuBlind", 1f)).gameObject.SetActive(false);
        canvas.GetComponentInChildren<StorySE>(true)
            .Set("burgerFx", burger.gameObject)
            .Set("lilpaSkill", lilpa)
            .Set("jururuBlind", jururu);

        Add<StorySystemPopup>("StorySystemPopup", canvas);

        // 악몽에서 지면 나오는 끝 화면 (처음엔 꺼져 있음)
        var overEnd = Add<StoryGameOverEnd>("StoryOverPanel", canvas);
        overEnd.Set("textAnim", Add<TextAnimation>("Scream", overEnd.transform)).gameObject.SetActive(false);
        canvas.GetComponentInChildren<StoryGameOver>(true)
            .Set("storyOverPanel", overEnd.gameObject)
            .Set("storyBundle", GameAssets.story)
            .Set("talkerPrefab", StoryTalkerPrefab());
    }
}
