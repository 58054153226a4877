/*
 * Typewriter text: PlayText restarts a coroutine that appends one character every 0.015 s and
 * fires an optional callback once the whole string is shown.
 */
using System;
using System.Collections;
using System.Text;
using TMPro;
using UnityEngine;

public class TextAnimation : MonoBehaviour
{
    [SerializeField] private TMP_Text text;

    StringBuilder builder;
    Action onEndPlay;
    Coroutine coPlayText;
    WaitForSeconds textWait;

    void Start()
    {
        text.text = string.Empty;
    }

    /// <summary>
    /// A new call stops the running playback and replaces its callback, so an interrupted string
    /// never reports completion. The builder and the wait object are created on the first call and
    /// reused.
    /// </summary>
    public void PlayText(string content, Action onEndPlay = null)
    {
        if (builder == null)
        {
            text.text = string.Empty;
            builder = new StringBuilder();
            textWait = new WaitForSeconds(0.015f);
        }

        this.onEndPlay = onEndPlay;

        if (coPlayText != null)
            StopCoroutine(coPlayText);

        builder.Clear();
        coPlayText = StartCoroutine(IEPlayText(content));
    }

    IEnumerator IEPlayText(string content)
    {
        foreach (var c in content.ToCharArray())
        {
            yield return textWait;

            builder.Append(c);
            text.text = builder.ToString();
        }

        onEndPlay?.Invoke();
        onEndPlay = null;
    }
}
