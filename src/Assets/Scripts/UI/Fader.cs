/*
 * Fades a full-screen image to black or to transparent over fadeTime seconds. Starting a fade
 * cancels any running fade, and the new one starts from the image's current alpha. The onEnd
 * callback of a cancelled fade is never invoked. isFading is true while a fade runs.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 화면 전체 페이드 (씬이 바뀌어도 유지)
/// </summary>
public class Fader : Singleton<Fader>
{
    public static bool isFading { get; private set; }

    [SerializeField] private Image fadeImage;
    [SerializeField] private float fadeTime = 0.5f;

    private Coroutine fading;

    protected void Start()
    {
        DontDestroyOnLoad(gameObject);
    }

    public void ChangeFadeTime(int second)
    {
        fadeTime = second;
    }

    public void FadeIn()
    {
        Fade(0f, null);
    }

    /// <summary>
    /// 화면이 완전히 검어지면 onEnd 호출
    /// </summary>
    public void FadeOut(Action onEnd)
    {
        Fade(1f, onEnd);
    }

    private void Fade(float target, Action onEnd)
    {
        // Stopping the earlier coroutine drops its pending onEnd callback.
        if (fading != null)
            StopCoroutine(fading);
        fading = StartCoroutine(IEFade(target, onEnd));
    }

    private IEnumerator IEFade(float target, Action onEnd)
    {
        isFading = true;
        fadeImage.gameObject.SetActive(true);

        var color = fadeImage.color;
        // Starting from the current alpha keeps a fade that interrupts another from jumping.
        float start = color.a;
        float time = 0f;
        while (time < fadeTime)
        {
            time += Time.deltaTime;
            // Alpha moves linearly; with fadeTime 0.5, at time 0.25 it is halfway between start
            // and target.
            color.a = Mathf.Lerp(start, target, time / fadeTime);
            fadeImage.color = color;
            yield return null;
        }
        color.a = target;
        fadeImage.color = color;
        // The image blocks clicks only when the target is above zero, meaning after a fade-out.
        // After a fade-in it stays active but transparent and lets clicks through.
        fadeImage.raycastTarget = target > 0f;

        fading = null;
        isFading = false;
        onEnd?.Invoke();
    }
}
