/*
 * Holds one player's saved profile: ID, name, experience, play settings, owned items and seen
 * tutorials. It is serialized as a plain object, and the constructor sets the defaults for a new
 * player. Every setter that changes stored data, and each item or tutorial change, ends in Save.
 * Save only runs the onSave callback handed in through RegisterEvent, so nothing is written before
 * the owning SaveBundle registers. The static SyncMilliSec and NoteSyncHeight read the current
 * user from BundlePackage and fall back to 0 when no user is loaded.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 유저 정보 (이름, 경험치, 배속, 싱크, 보유 아이템, 튜토리얼)
/// </summary>
[Serializable]
public class User : IBundle
{
    /// <summary>
    /// Experience needed per level; UserLevel divides by it, so 2,500,000 exp gives level 1 + 2 =
    /// 3.
    /// </summary>
    public static readonly int LEVEL_EXP = 1000000;

    public static readonly float MIN_USER_SPEED = 1.0f;
    public static readonly float MAX_USER_SPEED = 8.0f;

    // 싱크 1칸 = 10밀리초
    public static readonly int MIN_SYNC_OFFSET = -50;
    public static readonly int MAX_SYNC_OFFSET = 50;
    // 노트 싱크 1칸 = 10픽셀
    public static readonly int MIN_NOTE_OFFSET = -20;
    public static readonly int MAX_NOTE_OFFSET = 20;

    /// <summary>
    /// One sync step is 10 ms, so an offset of -3 gives -30 ms; the note offset below works the
    /// same way at 10 px per step.
    /// </summary>
    public static double SyncMilliSec => BundlePackage.user == null ? 0 : BundlePackage.user.SyncOffset * 10d;
    public static float NoteSyncHeight => BundlePackage.user == null ? 0 : BundlePackage.user.NoteOffset * 10f;

    [SerializeField] private string userID;
    [SerializeField] private string userName;
    [SerializeField] private int userExp;
    [SerializeField] private float userSpeed;
    [SerializeField] private int syncOffset;
    [SerializeField] private int noteOffset;
    [SerializeField] private int titleIndex;
    [SerializeField] private int beatSnap;

    [SerializeField] private List<SKIN_ID> haveSkins;
    [SerializeField] private List<HIT_ID> haveHits;
    [SerializeField] private List<ICON_ID> haveIcons;
    [SerializeField] private List<TUTORIAL> tutorials;

    // 실행 중에만 쓰는 정보
    [NonSerialized] public bool isStoryMode;
    [NonSerialized] public PlayMusicBundle selectedBundle;

    private Action onSave;
    private Action onLoad;

    /// <summary>
    /// A new profile gets a fresh GUID in "N" format (32 hex digits without hyphens), an empty
    /// name, speed 2.0, beat snap 4, and one starting skin, hit sound and icon.
    /// </summary>
    public User()
    {
        userID = Guid.NewGuid().ToString("N");
        userName = string.Empty;
        userSpeed = 2.0f;
        beatSnap = 4;
        haveSkins = new List<SKIN_ID> { SKIN_ID.DEFAULT };
        haveHits = new List<HIT_ID> { HIT_ID.SNARE };
        haveIcons = new List<ICON_ID> { ICON_ID.DEFAULT };
        tutorials = new List<TUTORIAL>();
    }

    public string UserID => userID;
    public string UserName { get => userName; set { userName = value; Save(); } }
    public int UserExp => userExp;
    public int UserLevel => 1 + userExp / LEVEL_EXP;
    public float UserSpeed
    {
        get => userSpeed;
        // Rounds to one decimal and then clamps to 1.0–8.0, so 2.34 is stored as 2.3 and 9.7 as
        // 8.0.
        set { userSpeed = Mathf.Clamp(Mathf.Round(value * 10f) / 10f, MIN_USER_SPEED, MAX_USER_SPEED); Save(); }
    }
    /// <summary>
    /// Out-of-range values are clamped rather than rejected, so 80 is stored as 50, which is +500
    /// ms.
    /// </summary>
    public int SyncOffset { get => syncOffset; set { syncOffset = Mathf.Clamp(value, MIN_SYNC_OFFSET, MAX_SYNC_OFFSET); Save(); } }
    public int NoteOffset { get => noteOffset; set { noteOffset = Mathf.Clamp(value, MIN_NOTE_OFFSET, MAX_NOTE_OFFSET); Save(); } }
    public int TitleIndex { get => titleIndex; set { titleIndex = value; Save(); } }
    public int BeatSnap { get => beatSnap; set { beatSnap = value; Save(); } }

    /// <summary>
    /// 경험치는 기록의 총 점수, 이전 레벨과 경험치를 반환
    /// </summary>
    public (int, int) AddExp()
    {
        // The old level and experience are captured before the update, so the caller can compare
        // them with the new values to detect a level-up.
        var before = (UserLevel, userExp);
        // Experience is replaced by the record's total score, but only when that is higher, so it
        // never goes down.
        userExp = Math.Max(userExp, BundlePackage.userRecord.GetTotalScoreOfExp());
        Save();
        return before;
    }

    #region 아이템

    /// <summary>
    /// RANDOM always counts as owned for skins and hit sounds; icons have no RANDOM member.
    /// </summary>
    public bool IsHaveItem(SKIN_ID id) => id == SKIN_ID.RANDOM || haveSkins.Contains(id);
    public bool IsHaveItem(HIT_ID id) => id == HIT_ID.RANDOM || haveHits.Contains(id);
    public bool IsHaveItem(ICON_ID id) => haveIcons.Contains(id);

    public void BuyItem(SKIN_ID id, bool isSave) => AddItem(haveSkins, id, isSave);
    public void BuyItem(HIT_ID id, bool isSave) => AddItem(haveHits, id, isSave);
    public void BuyItem(ICON_ID id, bool isSave) => AddItem(haveIcons, id, isSave);

    /// <summary>
    /// Adding an item that is already in the list does nothing, so duplicates never appear. Passing
    /// isSave false lets the caller add several items and save once.
    /// </summary>
    private void AddItem<T>(List<T> list, T id, bool isSave)
    {
        if (!list.Contains(id))
            list.Add(id);
        if (isSave)
            Save();
    }

    /// <summary>
    /// (보유 개수, 전체 개수)
    /// </summary>
    public (int, int) GetItemCount(ICON_TYPE type)
    {
        switch (type)
        {
            // Totals come from the sentinel members: HIT_ID.MAX is 3 and SKIN_ID.MAX is 8. The
            // default branch uses ICON_ID.COUNT, which is 8, and also covers any other type.
            case ICON_TYPE.HIT: return (haveHits.Count, (int)HIT_ID.MAX);
            case ICON_TYPE.SKIN: return (haveSkins.Count, (int)SKIN_ID.MAX);
            default: return (haveIcons.Count, (int)ICON_ID.COUNT);
        }
    }

    #endregion

    #region 튜토리얼

    /// <summary>
    /// 이미 본 튜토리얼인가? 처음이면 본 것으로 기록
    /// </summary>
    public bool IsTutorial(TUTORIAL tutorial)
    {
        // This query has a side effect: the first call for a tutorial records it and returns
        // false, and every later call returns true.
        if (tutorials.Contains(tutorial))
            return true;
        tutorials.Add(tutorial);
        Save();
        return false;
    }

    public void ResetTimmingTutorial()
    {
        // Removing both timing entries makes IsTutorial return false for them again, so those
        // tutorials show once more.
        tutorials.Remove(TUTORIAL.TimmingStart);
        tutorials.Remove(TUTORIAL.TimmingEnd);
        Save();
    }

    #endregion

    public void RegisterEvent(Action onSave, Action onLoad)
    {
        this.onSave = onSave;
        this.onLoad = onLoad;
    }

    public void Save()
    {
        // Does nothing until RegisterEvent has supplied a callback.
        onSave?.Invoke();
    }
}

public class UserBundle : SaveBundle<User>
{
}
