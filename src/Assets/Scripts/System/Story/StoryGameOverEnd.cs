/*
 * Runs the final game-over screen as one coroutine. It plays a text line, shows the fail panel
 * after one second and the submit prompt 1.5 seconds later, then waits for Return. It then fades
 * out over two seconds and loads the Title scene 1.5 seconds after the fade ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class StoryGameOverEnd : MonoBehaviour
{
    [SerializeField]
    private GameObject failPanel;
    [SerializeField]
    private GameObject submitPanel;
    [SerializeField]
    private TextAnimation textAnim;

    private void Start()
    {
        failPanel.SetActive(false);
        submitPanel.SetActive(false);
        textAnim.gameObject.SetActive(true);

        StartCoroutine(IESubmit());
    }

    private IEnumerator IESubmit()
    {
        // Text playback waits until the end of the first frame, after Start has hidden the panels.
        yield return new WaitForEndOfFrame();
        textAnim.PlayText("아아아아아아아아아아아!!!", null);

        yield return new WaitForSeconds(1);
        failPanel.SetActive(true);
        yield return new WaitForSeconds(1.5f);
        submitPanel.SetActive(true);
        while (true)
        {
            if (Input.GetKeyDown(KeyCode.Return))
            {
                break;
            }
            yield return null;
        }
        Fader.Instance.ChangeFadeTime(2);
        Fader.Instance.FadeOut(() =>
        {
            StartCoroutine(GoTitle());
        });
    }

    private IEnumerator GoTitle()
    {
        yield return new WaitForSeconds(1.5f);
        SceneManager.LoadScene("Title");
    }
}
