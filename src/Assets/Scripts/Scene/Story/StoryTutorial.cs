/*
 * Steps through its panels one at a time, showing only the current one and firing tutorialEvent
 * with its index. After a delay of 0.8 seconds for the first panel and 0.3 seconds afterwards, it
 * waits for Return, then spawns a sound effect and moves on. The static isShowTutorial flag is set
 * for the whole run. At the end, the callback fires, the object hides itself and the flag is
 * cleared.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class StoryTutorial : MonoBehaviour
{
    [SerializeField]
    private SeEffect seEffectPrefab = null;
    [SerializeField]
    private GameObject[] panels = null;

    [SerializeField]
    private UnityEvent<int> tutorialEvent = null;

    public static bool isShowTutorial = false;

    public void OnStartTutorial(Action onEndTutorial)
    {
        StartCoroutine(Updates(onEndTutorial));
    }

    IEnumerator Updates(Action onEndTutorial)
    {
        isShowTutorial = true;

        for (int i = 0; i < panels.Length; i++)
        {
            for (int j = 0; j < panels.Length; j++)
            {
                panels[j].SetActive(i == j);
            }

            tutorialEvent?.Invoke(i);
            yield return new WaitForSeconds(i == 0 ? 0.8f : 0.3f);

            while (true)
            {
                if (Input.GetKeyDown(KeyCode.Return))
                {
                    break;
                }
                yield return null;
            }
            Instantiate(seEffectPrefab);
        }

        onEndTutorial?.Invoke();
        gameObject.SetActive(false);
        isShowTutorial = false;
    }
}
