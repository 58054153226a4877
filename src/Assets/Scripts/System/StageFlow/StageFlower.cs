/*
 * Plays the progress screen between stages as a coroutine that the caller drives. It fills a
 * progress line, sets up one panel per stage from the story bundle, and plays the clear animation
 * and voices for the stage just finished. It then starts the next panel and fades out, ending only
 * when the fade callback fires. The stage index drives everything: panels below it are open, those
 * before the last cleared one show defeat, and from story level 15 up a single hidden panel
 * replaces the row.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class StageFlower : MonoBehaviour
{
    [SerializeField]
    private TMP_Text nextText;
    [SerializeField]
    private Image backLine;
    [SerializeField]
    private Sprite[] memberSprites;
    [SerializeField]
    private StageFlowPanel[] flowPanels;
    [SerializeField]
    private StageFlowPanel hiddenPanel;
    [SerializeField]
    private StoryBundle bundle;

    [Header("Voice")]
    [SerializeField]
    private AudioSource wakgoodVoice;
    [SerializeField]
    private AudioSource memberVoice;

    public IEnumerator StartFlow()
    {
        // The line fills in thirds per stage: for stageIndex 2 it starts at 1/3 and moves to 2/3,
        // and for 0 both ends clamp to 0.
        var current = Mathf.Clamp((float)(bundle.stageIndex - 1) / 3, 0, 1);
        var destination = Mathf.Clamp((float)bundle.stageIndex / 3, 0, 1);
        backLine.fillAmount = current;
        yield return new WaitForSeconds(1);

        var currentStage = bundle.stageIndex;
        hiddenPanel.gameObject.SetActive(false);
        Fader.Instance.FadeIn();

        if (bundle.value.storyLevel < 15)
        {
            for (int i = 0; i < flowPanels.Length; i++)
            {
                // Each panel reads one stage, so the bundle needs at least as many stages as there
                // are panels.
                var stage = bundle.value.stages[i];
                var isOpen = i < currentStage;
                var normalSprite = GetMemberSprite(stage.category, false);
                var defeatSprite = GetMemberSprite(stage.category, true);
                flowPanels[i].Setup(normalSprite, defeatSprite, isOpen);
            }
            nextText.text = "NEXT STAGE";

            // Panels before the last cleared one switch to their defeat sprite, while the last
            // cleared one only loses its blind so its clear animation shows.
            if (currentStage > 0)
            {
                for (int i = 0; i < currentStage - 1; i++)
                {
                    flowPanels[i].Defeat();
                }
                flowPanels[currentStage - 1].SwitchBlind(false);
            }

            if (currentStage > 0)
            {
                yield return new WaitForSeconds(1);
                flowPanels[currentStage - 1].OnClear();

                wakgoodVoice.Play();
                yield return new WaitForSeconds(1);
                var stage = bundle.value.stages[currentStage - 1];
                // The member's voice clip is looked up by category key plus the suffix 09.
                memberVoice.clip = BundlePackage.resourceBundle.GetVoice($"{stage.category.ToKey()}09");
                memberVoice.Play();
                yield return new WaitForSeconds(1.2f);

                if (BundlePackage.story.stageIndex < 12)
                {
                    while (true)
                    {
                        // The line moves 0.3 of the full bar per second, so one third takes about
                        // 1.1 seconds; the exit test comes before the yield, so the loop ends in
                        // the frame it reaches the target.
                        current = Mathf.MoveTowards(current, destination, 0.3f * Time.deltaTime);
                        backLine.fillAmount = current;

                        if (current >= destination)
                        {
                            break;
                        }
                        yield return null;
                    }
                }
                else
                {
                    yield return new WaitForSeconds(0.3f);
                }
            }
            else
            {
                yield return new WaitForSeconds(1);
            }

            // After the last stage there is no next panel to start.
            if (currentStage < flowPanels.Length)
            {
                flowPanels[currentStage].OnStart();
            }
        }
        else
        {
            foreach (var panel in flowPanels)
            {
                panel.gameObject.SetActive(false);
            }
            hiddenPanel.gameObject.SetActive(true);
            backLine.gameObject.SetActive(false);
            hiddenPanel.Setup(null, null, false);
            nextText.text = "NEXT STAGE?";

            yield return new WaitForSeconds(1.5f);
            hiddenPanel.OnStart();
        }
        yield return new WaitForSeconds(1.5f);

        bool isEndFade = false;
        Fader.Instance.FadeOut(() => 
        { 
            isEndFade = true;
        });
        // Waits frame by frame until the fade-out callback sets the flag, so the caller resumes
        // only after the fade.
        while (isEndFade == false)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Finds the sprite named f plus the category key plus 01 for normal or 02 for defeat by linear
    /// search, and returns null when none matches.
    /// </summary>
    private Sprite GetMemberSprite(STORY_CATEGORY member, bool isClear)
    {
        var clearKey = isClear ? "02" : "01";
        var key = $"f{member.ToKey()}{clearKey}";

        for (int i = 0; i < memberSprites.Length; i++)
        {
            if (memberSprites[i].name == key)
            {
                return memberSprites[i];
            }
        }
        return null;
    }
}
