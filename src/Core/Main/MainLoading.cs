/*
 * Shows the loading panel and drives its progress bar in two timed phases around a music update on
 * the selected bundle, then fades out and loads either the story scene or the normal game scene.
 * Setup resets the bar and shows the panel, and StartLoading runs the coroutine, which ends by
 * deactivating this object.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class MainLoading : Singleton<MainLoading>
{
    [SerializeField]
    private LoadingPanel panel;

    private void Start()
    {
        panel.gameObject.SetActive(false);    
    }

    public void Setup()
    {
        panel.Setup();
        panel.UpdateSlider(0);

        panel.gameObject.SetActive(true);
    }

    /// <summary>
    /// Ready => Start Game
    /// </summary>
    public void StartLoading()
    {
        StartCoroutine(IELoadingBar());
    }

    private IEnumerator IELoadingBar()
    {
        // The random ratio is both the first pause in seconds and the share of the bar filled
        // before the music wait. For example, 0.4 pauses 0.4 s, then fills to 40 of 100 at 400
        // units per second in about 0.1 s.
        float firstDelayRatio = Random.Range(0.3f, 0.45f);
        yield return new WaitForSeconds(firstDelayRatio);

        float timer = 0;
        float maxTimer = 100 * firstDelayRatio;

        while (true)
        {
            timer = Mathf.Clamp(timer + 400 * Time.deltaTime, 0, maxTimer);

            panel.UpdateSlider(timer / 100);

            if (timer >= maxTimer)
                break;

            yield return null;
        }

        //설정하실 동안 불러오시게요!!!
        bool isUpdateMusic = false;

        BundlePackage.user.selectedBundle.UpdateMusic(() => { isUpdateMusic = true; });

        // The bar holds at its first level until UpdateMusic runs its callback, and only then
        // fills the rest at 350 units per second.
        while (!isUpdateMusic)
            yield return null;

        yield return new WaitForSeconds(0.1f);

        while (true)
        {
            timer = Mathf.Clamp(timer + 350 * Time.deltaTime, 0, 100f);

            panel.UpdateSlider(timer / 100);

            if (timer >= 100)
                break;

            yield return null;
        }

        LoadingFader.Instance.Active();

        if (BundlePackage.user.isStoryMode)
            SceneManager.LoadScene("StoryGame");
        else
            SceneManager.LoadScene("Game");
        
        gameObject.SetActive(false);
    }
}
