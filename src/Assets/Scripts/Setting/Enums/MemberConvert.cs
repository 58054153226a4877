/*
 * Extension methods that turn story and music category values into display names, and story
 * categories into single-character keys. Each value is cast to int and used as an index into a
 * fixed array, with special text for DontShow and None.
 */
using UnityEngine;

/// <summary>
/// 열거형에 존재하는 함수 모음
/// </summary>
public static class MemberConvert
{
    //멤버를 한글로, 문자키로 반환
    private static string[] memberKorea = new string[]{"아이네", "징버거", "릴파", "주르르", "고세구", "비챤", "이세돌", "우왁굳", "왁타버스", "팬메이드", "쇼츠" };
    private static char[] memberKey = new char[]{'i', 'b', 'l', 'j', 'g', 'v', 'd', 'w'};

    public static string ToKorea(this STORY_CATEGORY member)
    {
        if (member == STORY_CATEGORY.DontShow)
            return "등장하지 않음";

        return memberKorea[(int)member];
    }

    public static char ToKey(this STORY_CATEGORY member)
    {
        // memberKey has eight entries, so a category whose integer value is 8 or above throws
        // IndexOutOfRangeException.
        return memberKey[(int)member];
    }

    public static string ToKorea(this MUSIC_CATEGORY member)
    {
        if (member == MUSIC_CATEGORY.None)
            return "알 수 없음";

        return memberKorea[(int)member];
    }
}
