using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// 사용자가 선택할 수 있는 게임 옵션 설정
/// </summary>
[System.Serializable]
public class Closet : IBundle
{
    /// <summary>
    /// 게임 모드
    /// 일반 or 플러스 or 오토
    /// </summary>
    public GAMEMODE gameMode;
    /// <summary>
    /// 판정 관련 패턴
    /// </summary>
    public PATTERN pattern;
    /// <summary>
    /// 레이트 출력 유무
    /// </summary>
    public bool isShowRate;
    /// <summary>
    /// 노트 이펙트 유무
    /// </summary>
    public bool isCircleNote;
    /// <summary>
    /// 캐릭터 이미지 출력 유무
    /// </summary>
    public bool isShowCharacterImage;
    /// <summary>
    /// 타격음 
    /// </summary>
    public HIT_ID hitID;
    /// <summary>
    /// 스킨 ID
    /// </summary>
    public SKIN_ID skinID;
    /// <summary>
    /// 아이콘 ID
    /// </summary>
    public ICON_ID iconID;
    /// <summary>
    /// 자코입혼용 랜덤 레벨
    /// </summary>
    public MinMax randomNormal;
    /// <summary>
    /// 플러스 랜덤 레벨
    /// </summary>
    public MinMax randomPlus;
    /// <summary>
    /// 자코입혼용 랜덤레벨 또는 플러스 랜덤 레벨
    /// </summary>
    public MinMax RandomLevel => isPlusMode ? randomPlus : randomNormal;
    /// <summary>
    /// 자코입 카드 대입 정보
    /// id는 카드 식별자, isAutoStart는 게임 시작시 자동으로 사용했을 때 유무를 판단함
    /// </summary>
    public List<HaveCard> jenihunCard;

    /// <summary>
    /// 모드 별 버프 사용 여부
    /// 메시, 아라비안, 자비에, 바이에른
    /// 각각 곡 버프, 헌터 버프, 패시브 스킬 증가, 곡 시작시 스킬 하나 더 소모
    /// </summary>
    public bool[] isApplyCardModes;



    /// <summary>
    /// Resetting here means every new instance, including one made by new T() in SaveBundle, starts
    /// with non-null lists, a full-length mode array and the default options.
    /// </summary>
    public Closet()
    {
        Reset();
    }


    /// <summary>
    /// Only PLUS counts as plus mode, so RandomLevel reads randomNormal for every other game mode,
    /// AUTO included.
    /// </summary>
    public bool isPlusMode => gameMode == GAMEMODE.PLUS;
    /// <summary>
    /// 해당 모드에서 사용 할 수 있는가?
    /// </summary>
    /// <param name="mode"></param>
    /// <returns></returns>
    public bool IsEquipMode(MODE mode) => isApplyCardModes[(int)mode] && jenihunCard.Count > 0;

    /// <summary>
    /// Static, so all instances share it. Only GetRandomHaveSkin sets it, and it keeps the last
    /// pick until the next call.
    /// </summary>
    public static SKIN_ID randomSkinID { get; private set; }

    /// <summary>
    /// 이벤트 저장, 불러오기 함수 전달
    /// </summary>
    /// <param name="onSave"></param>
    /// <param name="onLoad"></param>
    public void RegisterEvent(Action onSave, Action onLoad)
    {
        // Each call replaces the previous pair, so only the most recently registered bundle
        // receives Save and Load.
        this.onSave = onSave;
        this.onLoad = onLoad;
    }
    /// <summary>
    /// 정보를 전달 받고 복사 함
    /// </summary>
    /// <param name="copy"></param>
    public void Copy(Closet copy)
    {
        gameMode = copy.gameMode;
        pattern = copy.pattern;
        isShowRate = copy.isShowRate;
        isCircleNote = copy.isCircleNote;
        isShowCharacterImage = copy.isShowCharacterImage;
        hitID = copy.hitID;
        skinID = copy.skinID;
        iconID = copy.iconID;
        // New MinMax objects are made, so later edits to the ranges don't reach the source Closet.
        randomNormal = copy.randomNormal.Copy();
        randomPlus = copy.randomPlus.Copy();
        // The list is new but its HaveCard entries are shared with the source, so changing one
        // entry changes both.
        jenihunCard = new List<HaveCard>(copy.jenihunCard);
        // The array is always rebuilt at (int)MODE.None entries. The source array must be at least
        // that long, or the copy throws IndexOutOfRangeException.
        isApplyCardModes = new bool[(int)MODE.None];
        for (MODE mode = MODE.Messi; mode < MODE.None; mode++)
        {
            isApplyCardModes[(int)mode] = copy.isApplyCardModes[(int)mode];
        }
    }
    /// <summary>
    /// 초기화
    /// </summary>
    public void Reset()
    {
        gameMode = GAMEMODE.OFF;
        pattern = PATTERN.OFF;
        isShowRate = true;
        isCircleNote = false;
        isShowCharacterImage = true;
        hitID = HIT_ID.SNARE;
        skinID = SKIN_ID.DEFAULT;
        iconID = ICON_ID.DEFAULT;
        randomNormal = new MinMax(1, 15);
        randomPlus = new MinMax(1, 15);
        jenihunCard = new List<HaveCard>();
        isApplyCardModes = new bool[(int)MODE.None];
        for (MODE mode = MODE.Messi; mode < MODE.None; mode++)
        {
            isApplyCardModes[(int)mode] = false;
        }
    }
    /// <summary>
    /// 보유 중인 아이템으로 변경
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public bool EquipItem(HIT_ID id)
    {
        // Picking the item that is already equipped returns false, so true always means a real
        // change to an owned item.
        if (id == hitID) return false;
        if (BundlePackage.user.IsHaveItem(id))
        {
            hitID = id;
            return true;
        }
        return false;
    }
    /// <summary>
    /// 보유 중인 아이템으로 변경
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public bool EquipItem(SKIN_ID id)
    {
        if (id == skinID) return false;
        if (BundlePackage.user.IsHaveItem(id))
        {
            skinID = id;
            return true;
        }
        return false;
    }
    /// <summary>
    /// 보유 중인 아이템으로 변경
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public bool EquipItem(ICON_ID id)
    {
        if (id == iconID) return false;
        if (BundlePackage.user.IsHaveItem(id))
        {
            iconID = id;
            return true;
        }
        return false;
    }
    /// <summary>
    /// 보유 중인 스킨으로 랜덤 추출
    /// </summary>
    /// <returns></returns>
    public SKIN_ID GetRandomHaveSkin()
    {
        // Builds every id from 0 to MAX-1, keeps only the owned ones, then picks one. The result
        // is also stored in the static randomSkinID.
        randomSkinID = CustomMethod.GetRandom
            (CustomMethod.Extract(Enumerable.Range(0, (int)SKIN_ID.MAX).Select(index => (SKIN_ID)index), BundlePackage.user.IsHaveItem));
        return randomSkinID;
    }
    /// <summary>
    /// 보유 중인 히트로 랜덤 추출
    /// </summary>
    /// <returns></returns>
    public HIT_ID GetRandomHaveHit()
    {
        return CustomMethod.GetRandom
            (CustomMethod.Extract(Enumerable.Range(0, (int)HIT_ID.MAX).Select(index => (HIT_ID)index), BundlePackage.user.IsHaveItem));
    }
    /// <summary>
    /// 분류에 따른 값 변경(true = 값 감소, false = 값 증가)
    /// </summary>
    /// <param name="type"></param>
    /// <param name="isLeft"></param>
    /// <returns></returns>
    public bool ChangeOption(CLOSET_OPTION type, bool isLeft)
    {
        // isLeft steps an enum down and turns a flag off. Right steps up and turns it on. Returns
        // false at a bound or for an unhandled type such as icons. HIT and SKIN step through all
        // ids here, with no ownership check.
        switch (type)
        {
            case CLOSET_OPTION.MODE:
                // Enums are stepped within 0..MAX-1. For example, with three modes, right stops at
                // index 2 and left stops at 0.
                if (gameMode > 0 && isLeft)
                {
                    gameMode--;
                    return true;
                }
                else if (gameMode < GAMEMODE.MAX - 1 && !isLeft)
                {
                    gameMode++;
                    return true;
                }
                break;
            case CLOSET_OPTION.PATTERN:
                if (pattern > 0 && isLeft)
                {
                    pattern--;
                    return true;
                }
                else if (pattern < PATTERN.MAX - 1 && !isLeft)
                {
                    pattern++;
                    return true;
                }
                break;
            case CLOSET_OPTION.RATE:
                if (isShowRate && isLeft)
                {
                    isShowRate = false;
                    return true;
                }
                else if (!isShowRate && !isLeft)
                {
                    isShowRate = true;
                    return true;
                }
                break;
            case CLOSET_OPTION.CIRCLE_NOTE:
                if (isCircleNote && isLeft)
                {
                    isCircleNote = false;
                    return true;
                }
                else if (!isCircleNote && !isLeft)
                {
                    isCircleNote = true;
                    return true;
                }
                break;
            case CLOSET_OPTION.CHARACTER:
                if (isShowCharacterImage && isLeft)
                {
                    isShowCharacterImage = false;
                    return true;
                }
                else if (!isShowCharacterImage && !isLeft)
                {
                    isShowCharacterImage = true;
                    return true;
                }
                break;
            case CLOSET_OPTION.HIT:
                if (hitID > 0 && isLeft)
                {
                    hitID--;
                    return true;
                }
                else if (hitID < HIT_ID.MAX - 1 && !isLeft)
                {
                    hitID++;
                    return true;
                }
                break;
            case CLOSET_OPTION.SKIN:
                if (skinID > 0 && isLeft)
                {
                    skinID--;
                    return true;
                }
                else if (skinID < SKIN_ID.MAX - 1 && !isLeft)
                {
                    skinID++;
                    return true;
                }
                break;
        }
        return false;
    }
    /// <summary>
    /// 분류에 따른 텍스트와 속성 출력(텍스트, 좌 가능, 우 가능)
    /// </summary>
    /// <param name="type"></param>
    /// <param name="isLeft"></param>
    /// <param name="isRight"></param>
    /// <returns></returns>
    public string GetClosetContent(CLOSET_OPTION type, out bool isLeft, out bool isRight)
    {
        string result = string.Empty;
        switch (type)
        {
            case CLOSET_OPTION.MODE:
                // The label is picked by enum value, so this array needs one entry per GAMEMODE
                // below MAX, or indexing throws.
                result = new string[] { "일반", "플러스", "오토" }[(int)gameMode];
                isLeft = gameMode > 0;
                isRight = gameMode < GAMEMODE.MAX - 1;
                break;
            case CLOSET_OPTION.PATTERN:
                // Same rule as the mode labels: one entry per PATTERN value below MAX.
                result = new string[] { "OFF", "미러", "랜덤" }[(int)pattern];
                isLeft = pattern > 0;
                isRight = pattern < PATTERN.MAX - 1;
                break;
            case CLOSET_OPTION.RATE:
                result = isShowRate ? "출력" : "미출력";
                isLeft = isShowRate;
                isRight = !isShowRate;
                break;
            case CLOSET_OPTION.CIRCLE_NOTE:
                result = isCircleNote ? "ON" : "OFF";
                isLeft = isCircleNote;
                isRight = !isCircleNote;
                break;
            case CLOSET_OPTION.CHARACTER:
                result = isShowCharacterImage ? "보이기" : "가리기";
                isLeft = isShowCharacterImage;
                isRight = !isShowCharacterImage;
                break;
            // HIT, SKIN and other types come back as empty text with both arrows off, even though
            // ChangeOption can step HIT and SKIN.
            default:
                isLeft = false;
                isRight = false;
                break;
        }

        return result;
    }

    /// <summary>
    /// 카드 장창
    /// </summary>
    /// <param name="card"></param>
    public void EquipCard(Card card)
    {
        // Duplicates are not checked, so the same card can be added twice.
        jenihunCard.Add(new HaveCard(card));
    }

    /// <summary>
    /// 카드 해제
    /// </summary>
    /// <param name="card"></param>
    public void UnEquipCard(Card card)
    {
        // Removes only the first entry with a matching id. A duplicated card stays equipped once.
        for (int i = 0; i < jenihunCard.Count; i++)
        {
            if (jenihunCard[i].id == card.id)
            {
                jenihunCard.RemoveAt(i);
                return;
            }
        }
    }
    /// <summary>
    /// 카드 착용 여부
    /// </summary>
    /// <param name="card"></param>
    /// <returns></returns>
    public bool IsEquipCard(Card card)
    {
        for (int i = 0; i < jenihunCard.Count; i++)
        {
            if (jenihunCard[i].id == card.id)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 카드 정보
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public HaveCard GetHaveCard(CARD id)
    {
        for (int i = 0; i < jenihunCard.Count; i++)
        {
            if (jenihunCard[i].id == id)
            {
                return jenihunCard[i];
            }
        }
        // Returns null when the card is not equipped, so callers must check for null.
        return null;
    }

    /// <summary>
    /// 버프 사용 여부 수정
    /// </summary>
    /// <param name="index"></param>
    public void SwitchApplyMode(int index)
    {
        // The index is not range-checked. It must lie within 0..(int)MODE.None-1.
        isApplyCardModes[index] = !isApplyCardModes[index];
    }
    /// <summary>
    /// 버프 사용 여부 확인
    /// </summary>
    /// <param name="mode"></param>
    /// <returns></returns>
    public bool IsApplyMode(MODE mode)
    {
        return isApplyCardModes[(int)mode];
    }

    #region Bind

    private Action onSave;
    private Action onLoad;


    /// <summary>
    /// 저장 이벤트 호출
    /// </summary>
    public void Save()
    {
        // Does nothing until RegisterEvent has run.
        onSave?.Invoke();
    }
    /// <summary>
    /// 로드 이벤트 호출
    /// </summary>
    public void Load()
    {
        onLoad?.Invoke();
        // Runs after onLoad so an out-of-range stored mode is clamped. This affects this instance,
        // which ClosetBundle.Load refills in place through Copy.
        gameMode = (GAMEMODE)Mathf.Clamp((int)gameMode, 0, (int)GAMEMODE.MAX - 1);
        Singleton<DirectWav>.Instance.ChangeCurrent();
    }

    #endregion
}

/// <summary>
/// Loads into the existing Closet instead of replacing it, so references held elsewhere keep seeing
/// current data.
/// </summary>
public class ClosetBundle : SaveBundle<Closet>
{
    protected override void Load()
    {
        // base.Load runs only on the first load. It creates and saves defaults when the key is
        // missing, then sets value.
        if (value == null)
        {
            base.Load();
        }

        // Copy needs the loaded object to be non-null and to carry a full isApplyCardModes array.
        value.Copy(LoadFromJson());
        value.RegisterEvent(Save, Load);
    }
}
