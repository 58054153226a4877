/*
 * Plays a dialogue of story rows. SetupStory loads the rows BundlePackage.story currently holds
 * and resets the view; StartStory then runs the row coroutine and, if enabled, the hold-to-skip
 * coroutine. Each row updates the name, background, voice and both characters, types its text,
 * then waits for a key. onEndTalk fires once: either after the last row, or when Escape has been
 * held for a second. After a skip, the row loop no longer advances, so the callback is not fired
 * again.
 */
using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class StoryTalker : Singleton<StoryTalker>
{
    [Header("Background")]
    [SerializeField]
    private Image backImage = null;
    
    [Header("Skip")]
    [SerializeField]
    private GameObject skipButton = null;
    [SerializeField]
    private Image skipCircle = null;

    [Header("Text")]
    [SerializeField]
    private TMP_Text nameText = null;
    [SerializeField]
    private TextAnimation textAnim = null;
    [SerializeField]
    private GameObject textPointer = null;

    [Header("Charactor")]
    [SerializeField]
    private StoryCharactor leftCharactor = null;
    [SerializeField]
    private StoryCharactor rightCharactor = null;

    [Header("Audio")]
    [SerializeField]
    private AudioSource audioBgm = null;
    [SerializeField]
    private AudioSource audioSe = null;
    [SerializeField]
    private AudioSource audioVoice = null;



    /// <summary>
    /// Rows loaded in SetupStory; StartStory must not be called before it.
    /// </summary>
    StoryRow[] storyRows;
    Vector3 leftPoint;
    /// <summary>
    /// The left character's position with x set to 0, used for whichever character is shown alone.
    /// </summary>
    Vector3 alonePoint;
    Vector3 rightPoint;
    Action onEndTalk;

    /// <summary>
    /// isTalking ends IESkip when the dialogue finishes; isSkipped stops row advance and the end
    /// callback.
    /// </summary>
    bool isTalking = false;
    bool isShowSkip = false;
    bool isSkipped = false;

    public void SetupStory(bool isBGM, bool isShowSkip, Action onEndTalk)
    {
        this.onEndTalk = onEndTalk;
        audioBgm.volume = isBGM ? 1 : 0;

        storyRows = BundlePackage.story.GetStory();

        backImage.sprite = BundlePackage.resourceBundle.GetBackground(storyRows[0].bg);
        leftPoint = leftCharactor.transform.localPosition;
        rightPoint = rightCharactor.transform.localPosition;

        alonePoint = leftCharactor.transform.localPosition;
        alonePoint.x = 0;
        textPointer.SetActive(false);
        nameText.text = string.Empty;
        textAnim.gameObject.SetActive(false);
        leftCharactor.SetImage(null, false);
        rightCharactor.SetImage(null, false);

        skipButton.gameObject.SetActive(false);
        this.isShowSkip = isShowSkip;
    }

    public void StartStory()
    {
        isTalking = true;
        StartCoroutine(IEStory());
        audioBgm.Play();

        if (isShowSkip)
        {
            StartCoroutine(IESkip());
        }
    }

    IEnumerator IEStory()
    {
        foreach (var row in storyRows)
        {
            nameText.text = row.name;

            if (string.IsNullOrEmpty(row.bg) == false)
            {
                backImage.sprite = BundlePackage.resourceBundle.GetBackground(row.bg);
            }

            if (string.IsNullOrEmpty(row.voice) == false)
            {
                audioVoice.clip = BundlePackage.resourceBundle.GetVoice(row.voice);
                audioVoice.Play();
            }

            leftCharactor.SetImage(BundlePackage.resourceBundle.GetMemberSprite(row.sprite1), row.isLeft);
            rightCharactor.SetImage(BundlePackage.resourceBundle.GetMemberSprite(row.sprite2), row.isLeft);

            // Each character moves to the centre when the other is inactive, otherwise to its own
            // side.
            leftCharactor.SetPoint(rightCharactor.isActive ? leftPoint : alonePoint);
            rightCharactor.SetPoint(leftCharactor.isActive ? rightPoint : alonePoint);

            bool isTexting = true;
            textPointer.SetActive(false);
            textAnim.gameObject.SetActive(true);
            textAnim.PlayText(row.talk, () => { isTexting = false; });
            while(isTexting)
            {
                yield return null;
            }
            textPointer.SetActive(true);

            while (true)
            {
                // Escape is excluded so holding it to skip does not also advance rows; once
                // skipped, no key advances.
                if (Input.anyKeyDown && isSkipped == false && Input.GetKeyDown(KeyCode.Escape) == false)
                {
                    break;
                }
                yield return null;   
            }
        }

        isTalking = false;
        if (isSkipped == false)
        {
            onEndTalk?.Invoke();
        }
    }

    /// <summary>
    /// Escape must be held continuously for fullTime (1 second) to skip; releasing it resets
    /// progress. skipCircle shows the fraction, e.g. half filled after 0.5 seconds. The button
    /// appears after a 0.5-second delay, and the loop stops once talking ends.
    /// </summary>
    IEnumerator IESkip()
    {
        skipCircle.fillAmount = 0;
        float pressTime = 0;
        float fullTime = 1;
        yield return new WaitForSeconds(0.5f);
        skipButton.gameObject.SetActive(true);

        while (isTalking)
        {
            if (Input.GetKey(KeyCode.Escape))
            {
                pressTime = Mathf.Clamp(pressTime + Time.deltaTime, 0, fullTime);
            }
            else
            {
                pressTime = 0;
            }

            skipCircle.fillAmount = pressTime / fullTime;
            if (pressTime >= fullTime)
            {
                isSkipped = true;
                onEndTalk?.Invoke();
                break;
            }
            yield return null;
        }
    }
}
