/*
 * Sets up the timing scene's guide panels and fades its audio between volume 0 and 0.8 over 0.7
 * seconds. Awake hides every panel, then shows panel 0 if the TimmingStart tutorial is not yet
 * done, and panel 2 otherwise.
 */
using System.Collections;
using UnityEngine;

public class TimmingBGM : MonoBehaviour
{
    [SerializeField]
    private AudioSource audioSource = null;
    [SerializeField]
    private GameObject[] guidPanels = null;

    private void Awake()
    {
        for (int i = 0; i < guidPanels.Length; i++)
        {
            guidPanels[i].gameObject.SetActive(false);
        }

        BundlePackage.closet.Reset();
        BundlePackage.closet.isShowCharacterImage = false;

        if (BundlePackage.user.IsTutorial(TUTORIAL.TimmingStart) == false)
        {
            guidPanels[0].gameObject.SetActive(true);
        }
        else
        {
            guidPanels[2].gameObject.SetActive(true);
        }
    }

    public void OnFadeIn()
    {
        StartCoroutine(IEFadeIn());
    }

    IEnumerator IEFadeIn()
    {
        var maxTime = 0.7f;
        var time = 0f;
        while (true)
        {
            // Volume is proportional to elapsed time, e.g. 0.35 seconds gives 0.4.
            time = Mathf.Clamp(time + Time.deltaTime, 0, maxTime);
            audioSource.volume = (time / maxTime) * 0.8f;

            if (time >= maxTime)
            {
                break;
            }
            yield return null;
        }
        // Sets the exact end volume after the loop.
        audioSource.volume = 0.8f;
    }

    public void OnFadeOut()
    {
        StartCoroutine(IEFadeOut());
    }

    IEnumerator IEFadeOut()
    {
        var maxTime = 0.7f;
        var time = maxTime;
        while (true)
        {
            // Mirrors IEFadeIn, counting time down from 0.7 to 0 so volume falls from 0.8 to
            // silence.
            time = Mathf.Clamp(time - Time.deltaTime, 0, maxTime);
            audioSource.volume = (time / maxTime) * 0.8f;

            if (time <= 0)
            {
                break;
            }
            yield return null;
        }
        audioSource.volume = 0;
    }
}
