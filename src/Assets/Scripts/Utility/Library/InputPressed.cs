/*
 * Key repeat helper. A key fires on the frame it goes down, and while held it fires again after
 * FIRST_DELAY, then every REPEAT_DELAY. State is static and shared by every caller, so only one
 * held key is tracked at a time. Init clears it.
 */
using UnityEngine;

/// <summary>
/// 누르고 있으면 일정 간격으로 다시 입력되는 키 입력
/// </summary>
public static class InputPressed
{
    private const float FIRST_DELAY = 0.4f;
    private const float REPEAT_DELAY = 0.06f;

    private static KeyCode holdKey = KeyCode.None;
    private static float holdTime;

    public static void Init()
    {
        holdKey = KeyCode.None;
        holdTime = 0f;
    }

    /// <summary>
    /// 이번 프레임에 눌렸거나, 누르고 있어 반복되는 키를 반환
    /// </summary>
    private static KeyCode Update(bool isRepeat, params KeyCode[] keys)
    {
        // The first key in list order that goes down this frame wins and re-arms the delay.
        foreach (var key in keys)
        {
            if (Input.GetKeyDown(key))
            {
                holdKey = key;
                holdTime = FIRST_DELAY;
                return key;
            }
        }

        // With isRepeat false only fresh presses count. A held key outside this call's list is
        // ignored but stays tracked.
        if (!isRepeat || holdKey == KeyCode.None || System.Array.IndexOf(keys, holdKey) < 0)
            return KeyCode.None;

        if (!Input.GetKey(holdKey))
        {
            holdKey = KeyCode.None;
            return KeyCode.None;
        }

        // Example: holding Up returns Up on the press, again about 0.4 s later, then about every
        // 0.06 s.
        holdTime -= Time.deltaTime;
        if (holdTime > 0f)
            return KeyCode.None;

        holdTime = REPEAT_DELAY;
        return holdKey;
    }

    public static KeyCode UpdateArrow(bool isPressedInput, bool isHorizontalBracket)
    {
        var key = Update(isPressedInput, KeyCode.UpArrow, KeyCode.DownArrow, KeyCode.LeftArrow, KeyCode.RightArrow,
            KeyCode.LeftBracket, KeyCode.RightBracket);

        switch (key)
        {
            // Brackets act as left and right only when isHorizontalBracket is set, and otherwise
            // return None.
            case KeyCode.LeftBracket: return isHorizontalBracket ? KeyCode.LeftArrow : KeyCode.None;
            case KeyCode.RightBracket: return isHorizontalBracket ? KeyCode.RightArrow : KeyCode.None;
            default: return key;
        }
    }

    public static KeyCode UpdateSpeed() => Update(true, KeyCode.Alpha1, KeyCode.Alpha2);

    /// <summary>
    /// Keypad keys map to Plus and Minus. Equals is returned unchanged.
    /// </summary>
    public static KeyCode UpdatePlusMinus() => Update(true, KeyCode.Plus, KeyCode.Equals, KeyCode.Minus, KeyCode.KeypadPlus, KeyCode.KeypadMinus) switch
    {
        KeyCode.KeypadPlus => KeyCode.Plus,
        KeyCode.KeypadMinus => KeyCode.Minus,
        var key => key,
    };

    public static KeyCode UpdateBracket() => Update(true, KeyCode.LeftBracket, KeyCode.RightBracket);
}
