/*
 * Runs the result screen. Start points the video at the selected bundle's preview, sets up the
 * user and level panels, starts the video and audio, and launches IEResultProcess. That coroutine
 * reveals, at fixed intervals, the music info, nine score panels, their differences from the
 * previous high score, a new-record mark, the rank and its comment, with achievement checks along
 * the way. In story mode it then hands over to IEStoryClear, which plays the clear story, may load
 * the card selection scene and saves the stage. Outside story mode it grants experience for a new
 * record instead. Both paths end by fading in the hotkey bar and starting IESubmit, which handles
 * Enter, F2 and Control.
 */
using Lordetra.UserRecord;

using System.Collections;

using UnityEngine;
using UnityEngine.Video;
using UnityEngine.SceneManagement;

using Lordetra;

public class ResultManager : Singleton<ResultManager>
{
    [Header("Data")]
    [SerializeField] private UserInfo userInfo;
    [SerializeField] private LevelPanel levelPanel;
    [SerializeField] private StoryTalker talkerPrefab;

    [Header("Result")]
    [SerializeField] private ResultMusicInfo resultMusicInfo;
    [SerializeField] private ResultRank rank;
    [SerializeField] private ResultCommant commant;

    [Header("HotKey")]
    [SerializeField] private CanvasGroup hotKeyGroup;
    [SerializeField] private GameObject hotKeyRetry;

    [Header("Content")]
    [SerializeField] private ResultScore[] scores;

    /// <summary>
    /// Both are fetched from this same GameObject in Start.
    /// </summary>
    private VideoPlayer video;
    private AudioSource audio;

    // Start is called before the first frame update
    void Start()
    {
        video = GetComponent<VideoPlayer>();
        audio = GetComponent<AudioSource>();

        // The hotkey bar stays hidden until FadeInHotkey runs at the end of either result path.
        hotKeyGroup.gameObject.SetActive(false);

        video.url = BundlePackage.user.selectedBundle.previewUrl;
        userInfo.Setup();
        levelPanel.Setup(BundlePackage.user.selectedBundle.sheet.level);

        video.Play();
        audio.Play();

        StartCoroutine(IEResultProcess());
    }

    /// <summary>
    /// 결과화면을 보여주는 코루틴
    /// </summary>
    private IEnumerator IEResultProcess()
    {
        // Three wait objects of 0.1, 0.35 and 0.75 s pace the whole reveal and are reused for each
        // step.
        WaitForSeconds flipSecond = new WaitForSeconds(0.1f);
        WaitForSeconds shortWait = new WaitForSeconds(0.35f);
        WaitForSeconds longWait = new WaitForSeconds(0.75f);

        yield return longWait;

        Singleton<Fader>.Instance.FadeIn();

        yield return shortWait;

        resultMusicInfo.Setup(BundlePackage.user.selectedBundle);

        yield return shortWait;

        // When there is no earlier record, a fresh ScoreBase is used, so each difference below is
        // measured against its default values.
        var beforeScore = BundlePackage.userRecord.GetHighScore(BundlePackage.user.selectedBundle, BundlePackage.closet.isPlusMode).oldScore;
        if(beforeScore == null) beforeScore = new ScoreBase();

        var currentScore = Judgement.result;

        // Panels 0 to 8 are filled 0.1 s apart in this order: high combo, hit count, perfect,
        // great, good, bad, miss, rate, score. The "#,##0" format adds group separators, so 12345
        // becomes "12,345".
        scores[0].Setup(currentScore.noteScore.highCombo.ToString("#,##0"));
        yield return flipSecond;

        scores[1].Setup(currentScore.noteScore.hitCount.ToString("#,##0"));
        yield return flipSecond;

        scores[2].Setup(currentScore.noteScore.perfect.ToString("#,##0"));
        yield return flipSecond;

        scores[3].Setup(currentScore.noteScore.great.ToString("#,##0"));
        yield return flipSecond;

        scores[4].Setup(currentScore.noteScore.good.ToString("#,##0"));
        yield return flipSecond;

        scores[5].Setup(currentScore.noteScore.bad.ToString("#,##0"));
        yield return flipSecond;

        scores[6].Setup(currentScore.noteScore.miss.ToString("#,##0"));
        yield return flipSecond;

        // Rate is shown with two decimals and a percent sign, so 98.456 becomes "98.46%".
        scores[7].Setup(currentScore.noteScore.rate.ToString("F2") + "%");
        yield return flipSecond;

        scores[8].Setup(currentScore.noteScore.score.ToString("#,##0"));
        yield return flipSecond;

        // Each row shows the sign from Compare next to the absolute difference, and the score
        // panel (8) gets no difference at all. The reverse flag colours a rise red: always for
        // miss, and for bad only in plus mode. For example, a miss difference of -3 gives Minus
        // and "3", shown in green as "▼ 3".
        var dif = currentScore - beforeScore;
        scores[0].ShowIncrease(Compare(dif.noteScore.highCombo), Mathf.Abs(dif.noteScore.highCombo).ToString("#,##0"));
        scores[1].ShowIncrease(Compare(dif.noteScore.hitCount), Mathf.Abs(dif.noteScore.hitCount).ToString("#,##0"));
        scores[2].ShowIncrease(Compare(dif.noteScore.perfect), Mathf.Abs(dif.noteScore.perfect).ToString("#,##0"));
        scores[3].ShowIncrease(Compare(dif.noteScore.great), Mathf.Abs(dif.noteScore.great).ToString("#,##0"));
        scores[4].ShowIncrease(Compare(dif.noteScore.good), Mathf.Abs(dif.noteScore.good).ToString("#,##0"));
        scores[5].ShowIncrease(Compare(dif.noteScore.bad), Mathf.Abs(dif.noteScore.bad).ToString("#,##0"), BundlePackage.closet.isPlusMode);
        scores[6].ShowIncrease(Compare(dif.noteScore.miss), Mathf.Abs(dif.noteScore.miss).ToString("#,##0"), true);
        scores[7].ShowIncrease(Compare(dif.noteScore.rate), Mathf.Abs(dif.noteScore.rate).ToString("F2") + "%");

        yield return shortWait;

        // The new-record state comes from a static flag on HighScoreData, not from the comparison
        // above, and it marks both the rate and score panels.
        bool isNewScore = HighScoreData.isNewScore;
        if(isNewScore)
        {
            scores[7].ShowNew();
            scores[8].ShowNew();
        }

        yield return shortWait;

        rank.Show(currentScore.rank);

        yield return shortWait;

        BundlePackage.archivement.OnCheck(ARCHIVEMENT.RankCollector, true);
        BundlePackage.archivement.OnCheck(ARCHIVEMENT.PerfectPlay, true);

        yield return flipSecond;

        commant.Show(currentScore.rank);

        yield return shortWait;

        BundlePackage.archivement.OnCheck(ARCHIVEMENT.PointRich, true);

        if(BundlePackage.user.isStoryMode)
        {
            StartCoroutine(IEStoryClear());
        }
        else
        {
            // Experience is added only for a new record and only in a mode other than AUTO.
            if(BundlePackage.closet.gameMode != GAMEMODE.AUTO && isNewScore) userInfo.AddExp();
    
            StartCoroutine(FadeInHotkey());
            StartCoroutine(IESubmit());
        }
    }

    /// <summary>
    /// Returns Equal only when the difference is exactly zero, Minus below zero and Plus above
    /// zero. A float difference such as rate therefore counts as Equal only on exact equality.
    /// </summary>
    private NUMSIGN Compare(float value)
    {
        if(value == 0) return NUMSIGN.Equal;
        else if(value < 0) return NUMSIGN.Minus;
        else return NUMSIGN.Plus;
    }

    private IEnumerator IEStoryClear()
    {
        yield return new WaitForSeconds(1.0f);

        var talker = Instantiate(talkerPrefab);

        bool isEndStory = false;
        // The win is registered before the talker is configured. The callback passed to SetupStory
        // sets isEndStory, which the loop below waits on.
        BundlePackage.story.StoryWin();

        talker.SetupStory(false, false, () =>
        {
            isEndStory = true;
        });

        // StartStory is called only at the end of the frame in which the talker was instantiated.
        yield return new WaitForEndOfFrame();

        talker.StartStory();

        while(!isEndStory) yield return null;

        yield return new WaitForSeconds(0.2f);

        bool isSelectCard = false;
        // isSelectCard is set by CardSelector's end-of-selection event. The wait on it happens
        // only when the selection scene is actually loaded.
        CardSelector.onEndSelect += () => { isSelectCard = true; };
        Destroy(talker.gameObject);
        // A one-card pick is offered only before story level 12 and below Hell difficulty. The
        // scene is loaded additively, so this coroutine keeps running and polls isSelectCard.
        if(BundlePackage.story.value.storyLevel < 12 && BundlePackage.story.value.difficult < STORY_DIFFICULT.Hell)
        {
            CardSelector.pickCount = 1;
            SceneManager.LoadSceneAsync("SelectCard", LoadSceneMode.Additive);
            while(!isSelectCard) yield return null;
        }

        if(BundlePackage.user.isStoryMode)
        {
            // Saving marks the stage as cleared and resets the fail flag and the down-level count.
            BundlePackage.story.GetCurrentStage();

            BundlePackage.story.value.isBeforeFail = false;
            BundlePackage.story.value.downLevelCount = 0;
            BundlePackage.story.value.musicState = MUSIC_STATE.Clear;
            BundlePackage.story.SaveStory();
        }

        yield return new WaitForSeconds(0.2f);

        StartCoroutine(FadeInHotkey());
        StartCoroutine(IESubmit());
    }

    private IEnumerator FadeInHotkey()
    {
        if(BundlePackage.user.isStoryMode)
            hotKeyRetry.SetActive(false);
        hotKeyGroup.alpha = 0;
        hotKeyGroup.gameObject.SetActive(true);

        // Alpha rises by the frame time, so the bar takes about one second to appear. In story
        // mode the retry hint is hidden first because Control is ignored there.
        while(hotKeyGroup.alpha < 1)
        {
            hotKeyGroup.alpha = Mathf.Clamp(hotKeyGroup.alpha + Time.deltaTime, 0, 1);
            yield return null;
        }
    }

    /// <summary>
    /// 결과화면이 끝나고 조작을 받는 코루틴
    /// </summary>
    private IEnumerator IESubmit()
    {
        bool isRun = true;

        while(isRun)
        {
            // 팝업 표시중에는 무시
            if(!Windows.isShowing)
            {
                // Enter ends the loop, plays the close sound and fades out to StoryMain in story
                // mode or Main otherwise.
                if(Input.GetKeyDown(KeyCode.Return))
                {
                    isRun = false;

                    AudioManager.Instance.PlaySe(AudioManager.SE.CloseOption);

                    Singleton<Fader>.Instance.FadeOut(() =>
                    {
                        if(BundlePackage.user.isStoryMode)
                        {
                            SceneManager.LoadScene("StoryMain");
                        }
                        else
                        {
                            SceneManager.LoadScene("Main");
                        }
                    });
                    
                    break;
                }
                else if(Input.GetKeyDown(KeyCode.F2))
                {
                    AudioManager.Instance.PlaySe(AudioManager.SE.ConfirmButton);
                    
                    // F2 keeps the loop running. With no url it only shows a notice popup.
                    // Otherwise it checks the link achievement and opens a yes/no popup that opens
                    // the url on index 0, the first button.
                    var url = BundlePackage.user.selectedBundle.info.url;
                    
                    if(string.IsNullOrEmpty(url))
                    {
                        Singleton<Popup>.Instance.Show("동영상이 존재하지 않습니다.");
                    }
                    else
                    {
                        BundlePackage.archivement.OnCheck(ARCHIVEMENT.HereIsItLink, true);

                        Singleton<Popup>.Instance.Show("원본 영상을 볼까요?", "예", "아니오", index =>
                        {
                            if(index == 0)
                            {
                                Application.OpenURL(url);
                            }
                        });
                    }
                }
                else
                {
                    // Control replays the song only outside story mode: the loop ends, and after
                    // the fade the bundle's music is updated before the Game scene loads.
                    if(!BundlePackage.user.isStoryMode)
                    {
                        if(Input.GetKeyDown(KeyCode.LeftControl) || Input.GetKeyDown(KeyCode.RightControl))
                        {
                            isRun = false;
                            AudioManager.Instance.PlaySe(AudioManager.SE.PlayMusic);
                            Singleton<Fader>.Instance.FadeOut(() =>
                            {
                                BundlePackage.user.selectedBundle.UpdateMusic(() =>
                                {
                                    SceneManager.LoadScene("Game");
                                });
                            });
                        }
                    }
                }
            }

            yield return null;
        }
    }
}
