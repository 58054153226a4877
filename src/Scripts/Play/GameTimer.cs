/*
 * Three-second countdown. StartTimer opens this object as a window and runs the coroutine. Each
 * frame the coroutine shows the seconds left, rounded up, and shrinks the digit. At the end it
 * hides the panel, closes the window and invokes the callback.
 */
using System.Collections;
using TMPro;
using UnityEngine;

public class GameTimer : Singleton<GameTimer>
{
    [SerializeField]
    private GameObject timerPanel;
    [SerializeField]
    private TMP_Text timerText;

    private void Start()
    {
        timerPanel.gameObject.SetActive(false);
    }

    public void StartTimer(System.Action onEndTimer)
    {
        Windows.OpenWindow(this.gameObject);
        StartCoroutine(IEStartTimer(onEndTimer));
    }

    private IEnumerator IEStartTimer(System.Action onEndTimer)
    {
        float maxTime = 3;
        float time = maxTime;
        timerPanel.gameObject.SetActive(true);
        // The loop exits as soon as the clamp reaches 0, so "0" is never displayed.
        while((time = Mathf.Clamp(time - Time.deltaTime, 0, maxTime)) > 0)
        {
            timerText.text = Mathf.CeilToInt(time).ToString();

            // The fractional part sets the scale. For example, 2.4 s left shows "3" at scale 0.4,
            // so each digit shrinks from about 1 toward 0.
            float scale = time % 1 / 1;
            timerText.transform.localScale = new Vector3(scale, scale, scale);
            yield return null;
        }
        timerPanel.gameObject.SetActive(false);
        Windows.CloseWindow(gameObject); 
        onEndTimer?.Invoke();
    }
}
