/*
 * Serializable data for a story run: owned cards with their levels, six stages with their song
 * lists, story and music state, difficulty, level and HP. StoryBundle creates, fills and saves
 * these objects.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// 카드 정보 클래스, 쿨다운은 공통이므로 제외
/// </summary>
[Serializable]
public class HaveCard
{
    public string name;
    public CARD id;
    public int level;
    public int maxLevel;

    public HaveCard()
    {
        name = string.Empty;
        id = CARD.None;
        level = 0;
        maxLevel = 0;
    }

    public HaveCard(Card card)
    {
        name = card.name;
        id = card.id;
        level = card.level;
        maxLevel = card.maxLevel;
    }

    /// <summary>
    /// True once level reaches maxLevel, so a default HaveCard with both at 0 counts as maxed.
    /// </summary>
    public bool isMaxLevel => maxLevel <= level;
}

/// <summary>
/// 스테이지 정보 클래스
/// </summary>
[Serializable]
public class Stage
{
    public STORY_CATEGORY category;
    public string[] readyList;

    /// <summary>
    /// params lets a stage take one song name or several; a passed array is kept as the same
    /// reference.
    /// </summary>
    public Stage(STORY_CATEGORY category, params string[] readyList)
    {
        this.category = category;
        this.readyList = readyList;
    }
}

/// <summary>
/// 스토리 저장값 클래스
/// </summary>
[Serializable]
public class StorySaveData : IBundle
{
    public List<HaveCard> haveCards;

    public Stage[] stages;

    [Header("Stage")]
    public STORY_STATE storyState;
    public MUSIC_STATE musicState;

    public STORY_DIFFICULT difficult;
    public bool isBeforeFail;
    public int downLevelCount;

    /// <summary>
    /// Counts waves across all stages, -1 before the first; StoryBundle derives stage and wave from
    /// it.
    /// </summary>
    public int storyLevel;
    public bool isReadStory;

    [Header("Status")]
    public int maxHp;
    public int hp;
    public int failHp; //현재 스테이지에 입장했을때 hp상태 보관
    
    [Header("Exist")]
    public bool isStoryData;

    public void RegisterEvent(Action save, Action load)
    {
    }
}
