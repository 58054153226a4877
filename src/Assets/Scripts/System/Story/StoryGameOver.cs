/*
 * Extends the base game over for story mode. After the base sequence ends, it records the defeat
 * in the story save and plays a defeat story. On Hell difficulty it then shows the story-over
 * panel; otherwise it opens the menu and waits for Enter to reload the story main scene.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class StoryGameOver : GameOver
{
    [Header("Story")]
    [SerializeField]
    private GameObject storyOverPanel;
    [SerializeField]
    private StoryBundle storyBundle;
    [SerializeField]
    private StoryTalker talkerPrefab;

    public override void OnGameOver()
    {
        storyOverPanel.SetActive(false);
        base.OnGameOver();
    }

    protected override void EndGameOver()
    {
        storyBundle.StoryDefeat();
        StartCoroutine(IEStoryDefeat());
    }

    private IEnumerator IEStoryDefeat()
    {
        var isStoryOver = false;
        // Save data is updated and saved before the defeat story plays, so the defeat is recorded
        // before any of the story is shown.
        storyBundle.value.isBeforeFail = true;
        storyBundle.value.musicState = MUSIC_STATE.Fail;
        if (storyBundle.value.difficult == STORY_DIFFICULT.Hell)
        {
            storyBundle.value.isStoryData = false;
            isStoryOver = true;
        }
        else
        {
            var failParam = 1.1f;
            // Outside Hell the fail HP grows by 10 percent, truncated and capped at max HP: 50
            // becomes 55, and 95 with a max of 100 becomes 100.
            storyBundle.value.failHp = Mathf.Clamp((int)(storyBundle.value.failHp * failParam), 0, storyBundle.value.maxHp);
        }
        storyBundle.SaveStory();

        yield return new WaitForSeconds(0.5f);
        var talker = Instantiate(talkerPrefab);
        var isEndStory = false;
        storyBundle.StoryDefeat();
        talker.SetupStory(false, false, () =>
        {
            isEndStory = true;
        });
        yield return new WaitForEndOfFrame();
        talker.StartStory();

        while (isEndStory == false)
        {
            yield return null;
        }

        Destroy(talker.gameObject);
        yield return new WaitForSeconds(0.5f);

        if (isStoryOver)
        {
            storyOverPanel.SetActive(true);
        }
        else
        {
            menuWindow.SetActive(true);
            StartCoroutine(IESubmit());
        }
    }

    /// <summary>
    /// Polls each frame for the Return key, then plays the close sound and loads StoryMain once the
    /// fade-out finishes.
    /// </summary>
    private IEnumerator IESubmit()
    {
        while (true)
        {
            if (Input.GetKeyDown(KeyCode.Return))
            {
                break;
            }
            yield return null;
        }
        AudioManager.Instance.PlaySe(AudioManager.SE.CloseOption);
        Fader.Instance.FadeOut(() =>
        {
            SceneManager.LoadScene("StoryMain");
        });
    }
}
