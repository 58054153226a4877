/*
 * Keeps the player's high scores per song, mode and plus flag, along with favorites, story clear
 * counts and play time. Recording methods find or create the matching HighScoreData, update it and
 * call Save. Save runs the callback given through RegisterEvent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lordetra.UserRecord;

/// <summary>
/// 곡, 모드, 플러스 여부별 최고 기록
/// </summary>
[Serializable]
public class HighScoreData : ScoreBase
{
    /// <summary>
    /// Static flag set by the latest OnRecord call and shared by all records.
    /// </summary>
    public static bool isNewScore;

    public MODE mode;
    public bool isPlusMode;
    public int playCount;
    public int clearCount;
    public int failCount;

    // 이번 기록 전의 최고 기록 (결과 화면 비교용)
    [NonSerialized] public ScoreBase oldScore;
}

/// <summary>
/// 유저의 플레이 기록
/// </summary>
[Serializable]
public class UserRecord : IBundle
{
    public List<HighScoreData> highscoreList = new List<HighScoreData>();
    public List<string> favorityList = new List<string>();

    public bool isConvertData;
    public bool isRecoverFullCombo;
    /// <summary>
    /// One slot per STORY_DIFFICULT value.
    /// </summary>
    public int[] storyClearCount = new int[Enum.GetValues(typeof(STORY_DIFFICULT)).Length];
    public long playTime;

    public LastSelectedMusic lastSelected = new LastSelectedMusic();
    public List<string> playedRandomList = new List<string>();
    public string repeatMusic = string.Empty;

    /// <summary>
    /// Both stay null until RegisterEvent, and until then Save does nothing.
    /// </summary>
    private Action onSave;
    private Action onLoad;

    public HighScoreData GetHighScore(string rootFileName, MODE mode, bool isPlusMode)
    {
        var data = highscoreList.FirstOrDefault(h => h.rootFileName == rootFileName && h.mode == mode && h.isPlusMode == isPlusMode);
        // A missing entry comes back as a new object that is not in the list. Changes to it are
        // kept only if GetOrAdd stores it.
        return data ?? new HighScoreData { rootFileName = rootFileName, mode = mode, isPlusMode = isPlusMode };
    }

    public HighScoreData GetHighScore(MusicBundle bundle, bool isPlusMode) => GetHighScore(bundle.rootFileName, bundle.mode, isPlusMode);

    private HighScoreData GetOrAdd(MusicBundle bundle, bool isPlusMode)
    {
        var data = GetHighScore(bundle, isPlusMode);
        // Adds the record only when GetHighScore had to create it.
        if (!highscoreList.Contains(data))
            highscoreList.Add(data);
        return data;
    }

    /// <summary>
    /// 플레이 결과 기록, 최고 기록을 갱신했으면 true
    /// </summary>
    public bool OnRecord(ScoreBase score, MusicBundle bundle, bool isClear, bool isPlusMode)
    {
        var data = GetOrAdd(bundle, isPlusMode);
        // The copy is taken before any change, so the result screen can compare against the
        // previous best.
        data.oldScore = data.GetCopy();
        HighScoreData.isNewScore = false;

        if (isClear)
        {
            data.clearCount++;
            // Only a clear can replace the best score. A failure only raises failCount.
            if (data < score)
            {
                bool isFullCombo = data.isFullCombo;
                data.Setup(score);
                data.rootFileName = bundle.rootFileName;
                // An earlier full combo is kept: the old flag is ORed back in after Setup.
                data.isFullCombo |= isFullCombo;
                HighScoreData.isNewScore = true;
            }
        }
        else
        {
            data.failCount++;
        }
        Save();
        return HighScoreData.isNewScore;
    }

    public void OnRecordPlayCount(PlayMusicBundle bundle, bool isPlusMode)
    {
        GetOrAdd(bundle, isPlusMode).playCount++;
        Save();
    }

    public void OnPlayTimeRecord(int seconds)
    {
        playTime += seconds;
        Save();
    }

    /// <summary>
    /// 클리어한 곡(모드별) 개수
    /// </summary>
    public int GetClearCount(bool isPlusMode) => highscoreList.Count(h => h.isPlusMode == isPlusMode && h.clearCount > 0);

    /// <summary>
    /// 해당 등급 이상인 기록 개수
    /// </summary>
    public int GetRankCount(RANK rank) => highscoreList.Count(h => rank <= h.rank && h.rank <= RANK.Kagae);

    /// <summary>
    /// Sums the note score of every stored record, across all modes and both plus settings.
    /// </summary>
    public int GetTotalScoreOfExp() => highscoreList.Sum(h => h.noteScore.score);

    public bool IsFavority(string rootFileName) => favorityList.Contains(rootFileName);

    public bool SwitchFavority(string rootFileName)
    {
        // Remove returns true when the song was a favorite, making isFavority false. Otherwise the
        // song is added. The return value is the new state.
        bool isFavority = !favorityList.Remove(rootFileName);
        if (isFavority)
            favorityList.Add(rootFileName);
        Save();
        return isFavority;
    }

    public void RegisterEvent(Action onSave, Action onLoad)
    {
        this.onSave = onSave;
        this.onLoad = onLoad;
    }

    public void Save()
    {
        onSave?.Invoke();
    }
}

/// <summary>
/// Binds UserRecord to SaveBundle with no behavior of its own.
/// </summary>
public class UserRecordBundle : SaveBundle<UserRecord>
{
}
