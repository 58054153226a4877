/*
 * Scrolls the ending credit text upward by its own height. It then waits for Enter, fades the
 * screen out and lowers the music volume from 1 to 0 over a second, and finishes when the fader
 * reports that it is done. IEFast runs alongside: after seven seconds it shows the speed button
 * and makes the scroll four times faster while Escape is held.
 */
using System.Collections;

using UnityEngine;
public class EndingCredit : MonoBehaviour
{
    [SerializeField] private RectTransform textRect;
    [SerializeField] private GameObject speedButton;
    [SerializeField] private GameObject confirmButton;
    [SerializeField] private AudioSource bgmSource;

    private float speed = 80;
    private float accel = 1;

    // Start is called before the first frame update
    void Start()
    {
        StartCoroutine(StartCredit());    
    }

    public IEnumerator StartCredit()
    {
        textRect.localPosition = Vector3.zero;
        // The target y equals the text's height, so the text scrolls its whole length up from the
        // origin.
        float destination = textRect.sizeDelta.y;
        speedButton.SetActive(false);
        confirmButton.SetActive(false);
        StartCoroutine(IEFast());
        yield return new WaitForSeconds(1.5f);
        while(textRect.localPosition.y != destination)
        {
            var tempPos = textRect.localPosition;
            // MoveTowards never overshoots, so the exact inequality check in the loop condition
            // does end the loop. At 80 units/s a 4000-unit text takes 50 s, or 12.5 s with Escape
            // held.
            tempPos.y = Mathf.MoveTowards(tempPos.y, destination, speed * accel * Time.deltaTime);
            textRect.localPosition = tempPos;

            yield return null;
        }
        confirmButton.SetActive(true);
        speedButton.SetActive(false);

        while(!Input.GetKeyDown(KeyCode.Return)) yield return null;

        bool isEndCredit = false;

        Singleton<Fader>.Instance.FadeOut(() =>
        {
            isEndCredit = true;
        });

        float fadeTime = 1;

        // The volume tracks the remaining fade time, falling from 1 to 0 over one second, and is
        // then set to exactly 0.
        while((fadeTime -= Time.deltaTime) > 0)
        {
            bgmSource.volume = fadeTime;
            yield return null;
        }
        bgmSource.volume = 0;

        // The coroutine ends only after the fader's callback has set isEndCredit.
        while(!isEndCredit)
        {
            yield return null;
        }
    }

    private IEnumerator IEFast()
    {
        yield return new WaitForSeconds(7);
        speedButton.SetActive(true);
        while(true)
        {
            if(Input.GetKey(KeyCode.Escape)) accel = 4;
            else accel = 1;
            yield return null;
        }
    }
}
