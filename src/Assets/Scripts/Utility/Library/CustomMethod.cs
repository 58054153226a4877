using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// 여러 곳에서 쓰는 확장 함수 모음
/// </summary>
public static class CustomMethod
{
    /// <summary>
    /// 조건에 맞는 첫 번째 원소, 없으면 default
    /// </summary>
    public static T Finder<T>(this T[] array, Func<T, bool> predicate)
    {
        // A null array throws; no match gives default.
        foreach (var item in array)
        {
            if (predicate(item))
                return item;
        }
        return default;
    }

    public static T GetRandom<T>(this IEnumerable<T> collection)
    {
        // Copies once, so a lazy sequence runs only once; an empty one gives default.
        var array = collection.ToArray();
        return array.Length == 0 ? default : array[UnityEngine.Random.Range(0, array.Length)];
    }

    public static IEnumerable<T> Extract<T>(IEnumerable<T> collection, Func<T, bool> predicate) => collection.Where(predicate);

    /// <summary>
    /// 좌우 반전 (로컬 X 위치를 반대편으로)
    /// </summary>
    public static void FlipLocalX(this Transform transform, bool isFlip)
    {
        var position = transform.localPosition;
        // Abs makes the sign depend only on isFlip, so calling twice with the same flag does not
        // flip back.
        position.x = Mathf.Abs(position.x) * (isFlip ? -1 : 1);
        transform.localPosition = position;
    }

    public static string ToText(this SORTER sorter)
    {
        string[] texts = { "기본", "이름", "BPM", "길이", "제작자", "스토리", "레벨", "민수 레벨" };
        // The modulo makes a value past the end wrap to the start of the table instead of
        // throwing.
        return texts[(int)sorter % texts.Length];
    }
}
