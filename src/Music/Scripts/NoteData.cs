using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 음악 시트의 한 개의 노트 정보
/// </summary>
[System.Serializable]
public struct NoteData
{
    /// <summary>
    /// Prefab에 삽입될 노트의 타입
    /// </summary>
    public NOTE type;
    /// <summary>
    /// 노트가 출력되는 트랙의 번호
    /// </summary>
    public int index;
    /// <summary>
    /// 롱 노트에서 머리 부분의 도달 시간 - 음악 오프셋
    /// </summary>
    public double headMilliSec;
    /// <summary>
    /// 롱 노트에서 꼬리 부분의 도달 시간 - 음악 오프셋
    /// </summary>
    public double tailMilliSec;

    public int ComboCount()
    {
        switch(type)
        {
            case NOTE.Single:
                return 1;
            case NOTE.Long:
                // A long note adds one tick per started span of notePerMilliSec*4. For example,
                // with a 250ms span, a 1100ms hold gives 1 + 5 = 6.
                return 1 + Mathf.CeilToInt((float)((tailMilliSec - headMilliSec) / (Music.Instance.notePerMilliSec * 4)));
            default:
                return 0;
        }
    }

    /// <summary>
    /// Times are compared as truncated whole milliseconds, so 100.2 and 100.9 count as equal.
    /// GetHashCode truncates the same way to stay consistent.
    /// </summary>
    public static bool operator == (NoteData n1, NoteData n2)
    {
        return n1.type == n2.type &&
            n1.index == n2.index &&
            (int)n1.headMilliSec == (int)n2.headMilliSec &&
            (int)n1.tailMilliSec == (int)n2.tailMilliSec;
    }
    public static bool operator != (NoteData n1, NoteData n2)
    {
        return !(n1 == n2);
    }
    public override bool Equals(object obj)
    {
        return obj is NoteData note && this == note;
    }
    public override int GetHashCode()
    {
        return HashCode.Combine(type, index, (int)headMilliSec, (int)tailMilliSec);
    }
}
