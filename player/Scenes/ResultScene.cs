// Scene Result: the play's result. ResultManager (with the preview video and the result music)
// and its parts: user info and level, the song's info with its mode panels, the nine stats, the rank
// and the comment (clips whose events go on: OnEndAppear, PlayCommant), the hot keys, the popups.
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Video;

public static partial class Game
{
    static void BuildResult()
    {
        AddPopups();
        var canvas = new GameObject("Canvas").transform;
        var manager = Add<ResultManager>("ResultManager", canvas);
        manager.gameObject.AddComponent<VideoPlayer>();
        var bgm = manager.gameObject.AddComponent<AudioSource>();
        bgm.clip = GameAssets.Clip("result");
        bgm.playOnAwake = false;

        // 모드 패널 : 메시 천사 왁굳 민수, 플러스는 4 칸 뒤
        var info = Add<ResultMusicInfo>("MusicInfo", canvas);
        info.Set("modePanels", Enumerable.Range(0, 2 * (int)MODE.None).Select(i => Pivot("ModePanel" + i, info.transform).gameObject).ToArray());

        // 등급 : 나타나는 클립이 끝나면 OnEndAppear 가 반복 클립을 튼다
        var rank = Add<ResultRank>("Rank", canvas);
        var rankAnim = AddClip(rank.gameObject, "Rank_Appear", 1f, "OnEndAppear");
        Clip(rankAnim, "Rank_Loop", 1f);
        rank.Set("anim", rankAnim).Set("rankImages", RankImages());

        // 코멘트 : 나타나는 클립의 PlayCommant 가 글자를 찍는다
        var commant = Add<ResultCommant>("Commant", canvas);
        var commantAnim = AddClip(commant.gameObject, "Commant_Show", 0.5f, "PlayCommant");
        var textAnim = Add<TextAnimation>("CommantText", commant.transform);
        textAnim.Set("text", textAnim.gameObject.AddComponent<TextMeshProUGUI>());
        commant.Set("anim", commantAnim)
            .Set("angelSprites", new[] { GameAssets.Blank("angel0"), GameAssets.Blank("angel1"), GameAssets.Blank("angel2") })
            .Set("textAnim", textAnim);

        // 콤보, 타격 수, 레게노, 킹아, 굳, 수듄, 응 아니야, 정확도, 점수
        var scores = new ResultScore[9];
        for (int i = 0; i < scores.Length; i++)
            scores[i] = Add<ResultScore>("Score" + i, canvas);

        var hotKeys = Add<CanvasGroup>("HotKeys", canvas);
        manager.Set("talkerPrefab", StoryTalkerPrefab())
            .Set("userInfo", Add<UserInfo>("UserInfo", canvas))
            .Set("levelPanel", Add<LevelPanel>("LevelPanel", canvas))
            .Set("resultMusicInfo", info)
            .Set("rank", rank)
            .Set("commant", commant)
            .Set("hotKeyGroup", hotKeys)
            .Set("hotKeyRetry", Pivot("HotKeyRetry", hotKeys.transform).gameObject)
            .Set("scores", scores);
    }

    // 등급별 그림 (RANK 순서 : 눕 ~ 리카게)
    static System.Array RankImages()
    {
        var type = typeof(ResultRank).GetNestedType("RankImage", System.Reflection.BindingFlags.NonPublic);
        var images = System.Array.CreateInstance(type, (int)RANK.Kagae + 1);
        for (int i = 0; i < images.Length; i++)
        {
            var image = System.Activator.CreateInstance(type);
            type.GetField("rank").SetValue(image, (RANK)i);
            type.GetField("downSprite").SetValue(image, GameAssets.Blank("rank_down" + i));
            type.GetField("upSprite").SetValue(image, GameAssets.Blank("rank_up" + i));
            images.SetValue(image, i);
        }
        return images;
    }
}
