/*
 * Shows a blinding panel that fades in over one second on StartBlind and fades out over one second
 * on EndBlind. At the end of the fade-out the panel is hidden and its animation stopped. Both
 * fades hold their progress while Generator.isPauseGame is set, and the note generator's pause
 * events freeze the clip at speed 0.
 */
using System.Collections;
using UnityEngine;

public class JururuBlind : MonoBehaviour
{
    [SerializeField] private Animation anim;
    [SerializeField] private CanvasGroup group;
    [SerializeField] private GameObject panel;

    // Start is called before the first frame update
    void Start()
    {
        NoteGenerator.Instance.onPauseGame += OnPauseGame;
        NoteGenerator.Instance.onUnpauseGame += OnUnpauseGame;
    }

    private void OnPauseGame()
    {
        anim["JururuBlind"].speed = 0;
    }

    private void OnUnpauseGame()
    {
        anim["JururuBlind"].speed = 1;
    }


    public void StartBlind()
    {
        StartCoroutine(FadeIn());
    }

    public void EndBlind()
    {
        StartCoroutine(FadeOut());
    }

    private IEnumerator FadeIn()
    {
        // Alpha is zeroed before the panel is activated, so the panel never shows a frame at full
        // opacity.
        group.alpha = 0.0f;
        anim.Play();
        panel.SetActive(true);

        float timer = 0;
        float time = 1.0f;

        while(true)
        {
            if(!Generator.isPauseGame)
            {
                // The timer is clamped to the one-second length so alpha lands exactly on 1. For
                // example, at 0.9 s elapsed a 0.2 s frame stops the timer at 1.0.
                timer = Mathf.Clamp(timer + Time.deltaTime, 0, time);
                group.alpha = timer / time;
            }

            if(timer >= time) break;
            yield return null;
        }
    }

    private IEnumerator FadeOut()
    {
        // The fade-out starts from timer 1, which is alpha 1, and counts down to 0.
        float timer = 1.0f;
        float time = 1.0f;

        while(true)
        {
            if(!Generator.isPauseGame)
            {
                timer = Mathf.Clamp(timer - Time.deltaTime, 0, time);
                group.alpha = timer / time;
            }

            if(timer <= 0) break;
            yield return null;
        }
        panel.SetActive(false);
        anim.Stop();
    }
}
