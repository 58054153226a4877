using UnityEngine;

/// <summary>
/// 음악 정보
/// </summary>
[System.Serializable]
public class MusicInfo
{
    public string title;                  // 곡의 제목
    public string artist;                 // 가수
    public MUSIC_CATEGORY musicCategory;   // 게임의 카테고리
    public STORY_CATEGORY storyCategory;   // 스토리 카테고리
    public int bpm;                       // 곡의 템포
    public BEAT_METER beatMeter;          // 박자
    public string url;                       // 유튜브 주소 (사용안함)
    public string version;                // 버전 (사용안함)
    public int time;

    /// <summary>
    /// 음악의 기초 정보 초기화
    /// </summary>
    public MusicInfo()
    {
        title = string.Empty;
        artist = string.Empty;
        // These defaults leave IsSetInfo false until a title and bpm are given.
        musicCategory = MUSIC_CATEGORY.INE;
        storyCategory = STORY_CATEGORY.DontShow;
        bpm = 0;
        beatMeter = BEAT_METER.BEAT4;
    }

    public bool IsSetInfo()
    {
        // Only title and bpm are required. Artist and the other fields are not checked.
        return !string.IsNullOrEmpty(title) && bpm > 0;
    }
}
