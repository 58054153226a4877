/*
 * Judgement variant for the sync calibration scene. It blocks player input for one second after
 * Start, reports every judged hit with the perfect window and note time through the
 * inspector-wired onHitOffset event, and labels the hotkey texts with the current 4-key bindings.
 * In LateUpdate the miss and end checks run whenever music is set, even while a window is open or
 * input is delayed; only UserInput is held back by those two conditions.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using TMPro;

public class TimmingJudgement : Judgement
{
    [Header("Timming")]
    [SerializeField]
    private TMP_Text[] hotKeys;
    /// <summary>
    /// Passes judge, perfect window in milliseconds and note time, in that order;
    /// TimmingGuide.OnHitMilliText has a matching signature.
    /// </summary>
    [SerializeField]
    private UnityEvent<JUDGE, double, double> onHitOffset;

    /// <summary>
    /// True until Delay finishes one second after Start; Start sets it again so each start gets the
    /// full delay.
    /// </summary>
    private bool isDelay = true;

    protected void Start()
    {
        base.Start();
        UpdateHotKeyText();
        isDelay = true;
        StartCoroutine(Delay());
    }

    private IEnumerator Delay()
	{
        yield return new WaitForSeconds(1f);
        isDelay = false;
    }

    protected void LateUpdate()
    {
        if (!music.isSetMusic)
            return;

        MissCheck();

        EndJudgeCheck();

        if (Windows.isShowing)
            return;

        if (isDelay)
            return;

        UserInput();
    }

	protected override JUDGE TryJudge(double noteTime, double ratio = 1)
	{
		// The event fires for every result the base returns, misses included, and filtering is
		// left to the receiver; the result itself is returned unchanged.
		var judge = base.TryJudge(noteTime, ratio);
        onHitOffset?.Invoke(judge, GetPerfectJudgeMilliSec(), noteTime);
        return judge;
	}

    /// <summary>
    /// Refreshes the labels after the options close, where bindings may have changed.
    /// </summary>
    public void OnCloseOption()
	{
        UpdateHotKeyText();
    }

    private void UpdateHotKeyText()
	{
        // Label i shows slot i of the KEY.Key4 binding set.
        for (int i = 0; i < hotKeys.Length; i++)
        {
            var key = BundlePackage.setting.GetKey(KEY.Key4, i);
            // The enum name is the default label, and the switch only replaces the names it lists:
            // Alpha1 becomes "1", Keypad1 becomes "Pad1", Return and KeypadEnter both become
            // "Enter", while a key such as KeyCode.A keeps "A".
            var span = key.ToString();

            switch (key)
            {
                case KeyCode.BackQuote:
                    span = "`";
                    break;
                case KeyCode.Alpha1:
                    span = "1";
                    break;
                case KeyCode.Alpha2:
                    span = "2";
                    break;
                case KeyCode.Alpha3:
                    span = "3";
                    break;
                case KeyCode.Alpha4:
                    span = "4";
                    break;
                case KeyCode.Alpha5:
                    span = "5";
                    break;
                case KeyCode.Alpha6:
                    span = "6";
                    break;
                case KeyCode.Alpha7:
                    span = "7";
                    break;
                case KeyCode.Alpha8:
                    span = "8";
                    break;
                case KeyCode.Alpha9:
                    span = "9";
                    break;
                case KeyCode.Alpha0:
                    span = "0";
                    break;
                case KeyCode.Keypad1:
                    span = "Pad1";
                    break;
                case KeyCode.Keypad2:
                    span = "Pad2";
                    break;
                case KeyCode.Keypad3:
                    span = "Pad3";
                    break;
                case KeyCode.Keypad4:
                    span = "Pad4";
                    break;
                case KeyCode.Keypad5:
                    span = "Pad5";
                    break;
                case KeyCode.Keypad6:
                    span = "Pad6";
                    break;
                case KeyCode.Keypad7:
                    span = "Pad7";
                    break;
                case KeyCode.Keypad8:
                    span = "Pad8";
                    break;
                case KeyCode.Keypad9:
                    span = "Pad9";
                    break;
                case KeyCode.Keypad0:
                    span = "Pad0";
                    break;
                // Plus and keypad plus share "+", and both minus keys share "-".
                case KeyCode.Plus:
                case KeyCode.KeypadPlus:
                    span = "+";
                    break;
                case KeyCode.Minus:
                case KeyCode.KeypadMinus:
                    span = "-";
                    break;
                case KeyCode.Equals:
                    span = "=";
                    break;
                case KeyCode.Backspace:
                    span = "Back";
                    break;
                case KeyCode.KeypadMultiply:
                    span = "*";
                    break;
                case KeyCode.LeftArrow:
                    span = "←";
                    break;
                case KeyCode.UpArrow:
                    span = "↑";
                    break;
                case KeyCode.DownArrow:
                    span = "↓";
                    break;
                case KeyCode.RightArrow:
                    span = "→";
                    break;
                // Left and right variants of Ctrl and Alt share one label, while Shift keeps
                // separate LShift and RShift labels.
                case KeyCode.LeftControl:
                case KeyCode.RightControl:
                    span = "Ctrl";
                    break;
                case KeyCode.LeftAlt:
                case KeyCode.RightAlt:
                    span = "Alt";
                    break;
                case KeyCode.Return:
                case KeyCode.KeypadEnter:
                    span = "Enter";
                    break;
                case KeyCode.Comma:
                    span = ",";
                    break;
                case KeyCode.Period:
                    span = ".";
                    break;
                case KeyCode.Slash:
                    span = "/";
                    break;
                case KeyCode.LeftBracket:
                    span = "[";
                    break;
                case KeyCode.RightBracket:
                    span = "]";
                    break;
                case KeyCode.Quote:
                    span = "\'";
                    break;
                case KeyCode.Semicolon:
                    span = ";";
                    break;
                case KeyCode.Tab:
                    span = "Tab";
                    break;
                case KeyCode.LeftShift:
                    span = "LShift";
                    break;
                case KeyCode.RightShift:
                    span = "RShift";
                    break;
                case KeyCode.KeypadDivide:
                    span = "Pad/";
                    break;
                case KeyCode.Numlock:
                    span = "Num";
                    break;
                default:
                    break;
            }

            hotKeys[i].text = span;
        }
    }
}
