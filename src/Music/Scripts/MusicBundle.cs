/*
 * Holds one song's folder, metadata, the original video/audio pair and optional hidden pairs.
 * PlayMusicBundle adds the playable sheets and tracks the selected one. UpdateMusic picks the
 * original or a random hidden pair and sets videoUrl at once. It assigns audioClip only when
 * MusicDB hands back the loaded clip, then runs the callback. Sheet selection relies on sheets and
 * activeModes being built in the same order, so a mode's index in one is its sheet's index in the
 * other.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
/// <summary>
/// 음악 번들
/// </summary>
[System.Serializable]
public abstract class MusicBundle
{
    public class MusicPack
    {
        public string videoUrl;
        public string audioUrl;
        public MusicPack(string videoUrl, string audioUrl)
        {
            this.videoUrl = videoUrl;
            this.audioUrl = audioUrl;
        }
    }


    public string folder;
    public string rootFileName;
    public MusicInfo info;
    public string videoUrl;
    public AudioClip audioClip;
    public string previewUrl;
    public MusicPack original;
    public MusicPack[] hidden;
    public Sprite album;
    /// <summary>
    /// -1 means the original pair is in use; otherwise this is an index into hidden.
    /// </summary>
    public int hiddenIndex;
    
    public MusicSheet sheet;

    /// <summary>
    /// Reads the selected sheet; the base constructors leave sheet unset and PlayMusicBundle sets
    /// it to the first sheet.
    /// </summary>
    public MODE mode => sheet.mode;


    protected MusicBundle(string folder, string rootFileName, MusicPack original, MusicInfo info)
    {
        this.folder = folder;
        this.rootFileName = rootFileName;
        this.original = original;
        this.info = info;
        this.videoUrl = original.videoUrl;
        this.hiddenIndex = -1;
    }
    protected MusicBundle(string folder, string rootFileName, MusicPack original, MusicInfo info, MusicPack[] hidden, string previewUrl, Sprite album) : this(folder, rootFileName, original, info)
    {
        this.hidden = hidden;
        this.previewUrl = previewUrl;
        this.album = album;
        this.hiddenIndex = -1;
    }



    /// <summary>
    /// 히든 음악 여부 결정 갱신
    /// </summary>
    public void UpdateMusic(Action callback = null)
    {
        hiddenIndex = -1;
        // Story mode, and bundles without hidden pairs, always use the original pair.
        if (hidden != null && !BundlePackage.user.isStoryMode)
        {
            bool isHidden = false;

            #region 히든 확률 조정
            // 확률 : 10.0 %
            var date = DateTime.Now;
            // Two independent draws from 0 to 9 match in 10 of 100 combinations, giving the 10%
            // chance; on April 1 a hidden pair is always chosen.
            isHidden = UnityEngine.Random.Range(0, 10) == UnityEngine.Random.Range(0, 10);
            if (date.Month == 4 && date.Day == 1)
            {
                isHidden = true;
            }
            #endregion

            if (isHidden)
            {
                hiddenIndex = UnityEngine.Random.Range(0, hidden.Length);
                BundlePackage.archivement.OnCheck(ARCHIVEMENT.HideOnLordetra, true);
            }
        }
        videoUrl = hiddenIndex < 0 ? original.videoUrl : hidden[hiddenIndex].videoUrl;
        // audioClip keeps its old value until this load callback runs, so callers that need the
        // new clip rely on callback.
        MusicDB.LoadAudioClip(hiddenIndex < 0 ? original.audioUrl : hidden[hiddenIndex].audioUrl, (AudioClip audioClip) =>
        {
            this.audioClip = audioClip;
            callback?.Invoke();
            return;
        });
    }
}

/// <summary>
/// 음악 플레이를 할 수 있는 번들 정보
/// </summary>
[System.Serializable]
public class PlayMusicBundle : MusicBundle
{
    [SerializeField]
    private MusicSheet[] sheets;

    [SerializeField]
    private MODE[] activeModes;

    public bool isRandom => info.musicCategory == MUSIC_CATEGORY.None;
    /// <summary>
    /// Returns a fresh copy on each read, so callers cannot alter activeModes.
    /// </summary>
    public MODE[] ActiveModes
    {
        get
        {
            var list = new List<MODE>();
            for (int i = 0; i < activeModes.Length; i++)
            {
                list.Add(activeModes[i]);
            }
            return list.ToArray();
        }
    }
    public MusicSheet[] MusicSheets => sheets;



    /// <summary>
    /// 재생 가능한 음악 객체
    /// </summary>
    /// <param name="info"></param>
    /// <param name="sheets"></param>
    public PlayMusicBundle(string folder, string rootFileName, MusicPack original, MusicInfo info, MusicPack[] hidden, string previewUrl, Sprite album, MusicSheet[] sheets) : base(folder, rootFileName, original, info, hidden, previewUrl, album)
    {
        this.sheets = sheets;
        this.activeModes = sheets.Select(sheet => sheet.mode).ToArray();
        this.sheet = sheets[0];
    }

    #region 정보 조회

    /// <summary>
    /// 해당 모드의 시트가 있는가?
    /// </summary>
    /// <param name="mode"></param>
    /// <returns></returns>
    public bool IsContains(MODE mode) => ActiveModes.Contains(mode);
    /// <summary>
    /// Steps one place in activeModes order and clamps at both ends: with three sheets and the
    /// first selected, moving left keeps index 0 and returns false.
    /// </summary>
    public bool ChangeMode(bool isLeft)
    {
        var index = Array.IndexOf(ActiveModes, sheet.mode);
        var newIndex = Mathf.Clamp(index + (isLeft ? -1 : 1), 0, ActiveModes.Length - 1);
        sheet = sheets[newIndex];
        return index != newIndex;
    }
    public bool ChangeMode(MODE mode)
    {
        if (!ActiveModes.Contains(mode))
        {
            return false;
        }
        // When several sheets share a mode, IndexOf picks the first of them.
        var index = Array.IndexOf(ActiveModes, mode);
        sheet = sheets[index];
        return true;
    }

    /// <summary>
    /// 해당 범위안에 곡이 포함되는가?
    /// </summary>
    /// <param name="min"></param>
    /// <param name="max"></param>
    /// <returns></returns>
    public bool ContainsLevel(int min, int max)
    {
        // Bounds are inclusive: sheets at levels 3 and 7 match the range 5 to 7 through the
        // level-7 sheet.
        foreach (var sheet in sheets)
        {
            if (min <= sheet.level && sheet.level <= max)
            {
                return true;
            }
        }
        return false;
    }

    #endregion
}
