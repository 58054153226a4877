/*
 * Runs the story-mode hub scene. On entry it plays any pending intro, invite or clear story, and
 * after a won stage it advances storyLevel. It then sets up the next stage's title, song, member
 * talk and preview video, shows a tutorial or boss banner, and waits for Return to start play. All
 * progress lives in the BundlePackage.story save and is written only when SaveStory is called.
 * StartMain has to run after the Start loop, because OnSetupMusic chooses playBundle, which the
 * downgrade popup and IEUpdate both use.
 */
using System.Collections;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;

public class StoryMain : MusicSelectRoot
{
    [Header("Data")]
    [SerializeField]
    private StoryTalker talkerPrefab = null;
    [SerializeField]
    private StageFlower flowerPrefab = null;
    [SerializeField]
    private EndingCredit creditPrefab = null;

    [Header("Member")]
    [SerializeField]
    private Sprite[] talkSprites = null;
    [SerializeField]
    private CanvasGroup memberGroup = null;
    [SerializeField]
    private Image talkPanelImage = null;
    [SerializeField]
    private Image charactorImage = null;
    [SerializeField]
    private TextAnimation talkAnim = null;

    [Header("Content")]
    [SerializeField]
    private StoryLifePanel storyLife = null;
    [SerializeField]
    private TMP_Text stageText = null;
    [SerializeField]
    private CardPanel cardPanel = null;

    [Header("Tutorial")]
    [SerializeField]
    private StoryTutorial mainTutorial = null;
    [SerializeField]
    private StoryTutorial bossTutorial = null;
    [SerializeField]
    private StoryTutorial plusTutorial = null;
    [SerializeField]
    private StoryTutorial hellTutorial = null;

    [Header("Toggles")]
    [SerializeField]
    private GameObject[] waveImages = null;

    /// <summary>
    /// Assigned from BundlePackage.story.value in Start, so none of the coroutines here may run
    /// before Start.
    /// </summary>
    StorySaveData save;
    /// <summary>
    /// The current wave's song, chosen in OnSetupMusic and later passed to SetupMusicInfo,
    /// ChangeMode and PlayMusic.
    /// </summary>
    PlayMusicBundle playBundle;

    /// <summary>
    /// Talk line of the first hub story row, set in OnSetupMember and typed out by StartMain once
    /// the window is open.
    /// </summary>
    string mainTalk;

    /// <summary>
    /// A negative storyLevel means the intro has not been seen. The intro plays once, then the
    /// level moves up with isReadStory cleared, e.g. -1 becomes 0, so CheckInvite can show that
    /// level's invite.
    /// </summary>
    private IEnumerator CheckIntro()
    {
        if (save.storyLevel < 0)
        {
            BundlePackage.story.StoryInvite();
            yield return StartCoroutine(IEStory());

            save.isReadStory = false;
            save.storyLevel++;
            BundlePackage.story.SaveStory();
        }
    }

    /// <summary>
    /// On a level's first wave the flower animation and invite story play only while isReadStory is
    /// false. The flag is set and saved afterwards, so re-entering the scene, for example after a
    /// loss, skips them.
    /// </summary>
    private IEnumerator CheckInvite()
    {
        if (BundlePackage.story.waveIndex == 0 && save.isReadStory == false)
        {
            var flower = Instantiate(flowerPrefab);
            yield return flower.StartFlow();
            Destroy(flower.gameObject);
            yield return new WaitForSeconds(1f);

            BundlePackage.story.StoryInvite();
            yield return StartCoroutine(IEStory());

            save.isReadStory = true;
            BundlePackage.story.SaveStory();
            yield return new WaitForSeconds(1f);
        }
    }

    /// <summary>
    /// Plays whatever story BundlePackage.story currently holds, so callers select it first with
    /// StoryInvite or StoryClear. It returns only after the talker's end callback and the fade-out
    /// callback have both fired, so the next step starts once the fade is done.
    /// </summary>
    private IEnumerator IEStory()
    {
        var talker = Instantiate(talkerPrefab);

        bool isEndStory = false;
        // Turns on BGM and the skip button; the callback sets the flag polled below, and a skip
        // ends the wait through the same callback.
        talker.SetupStory(true, true, () => isEndStory = true );
        Fader.Instance.FadeIn();
        yield return new WaitForSeconds(1f);
        talker.StartStory();
        while (isEndStory == false)
        {
            yield return null;
        }

        bool isEndFadeOut = false;
        Fader.Instance.FadeOut(() => isEndFadeOut = true);
        while (isEndFadeOut == false) { yield return null; }

        // The talker is destroyed only after the fade-out completes.
        Destroy(talker.gameObject);
    }

    /// <summary>
    /// Audio stays muted and the options object hidden until StartMain turns them back on.
    /// </summary>
    private IEnumerator Start()
    {
        AudioManager.Instance.SwitchMute(true);

        OptionHandler.Instance.gameObject.SetActive(false);

        sceneName = "StoryMain";
        save = BundlePackage.story.value;
        BundlePackage.closet.isShowCharacterImage = false;
        OnChangeSpeed(0);
        // A single entry can chain a boss clear story with the next level's intro and invite. The
        // loop makes at most two passes: after a boss clear it sets musicState to Challenge, so
        // the second pass breaks at the musicState check.
        while (true)
        {
            //시즌 끝
            if (save.storyLevel == 16)
            {
                // Level 16 ends the run: story data is switched off and the final scene loads
                // instead of the hub.
                BundlePackage.story.value.musicState = MUSIC_STATE.Challenge;
                BundlePackage.story.value.isStoryData = false;
                BundlePackage.story.SaveStory();
                SceneManager.LoadScene("FinalEnd");
                yield break;
            }

            yield return StartCoroutine(CheckIntro());
            yield return StartCoroutine(CheckInvite());

            // On Hell, the first wave of any level below 12 jumps two levels ahead. For example,
            // storyLevel 0 becomes 2, which OnSetupContent shows as BOSS (2+1)/3 = 1.
            if (BundlePackage.story.value.difficult == STORY_DIFFICULT.Hell && save.storyLevel < 12 && BundlePackage.story.waveIndex == 0)
            {
                save.storyLevel += 2;
            }


            //패배후 진입시
            if (BundlePackage.story.value.musicState != MUSIC_STATE.Clear)
            {
                // Any state other than Clear leaves the loop without advancing storyLevel, so the
                // same stage is offered again.
                break;
            }

            //승리후 진입시
            bool isClearMember = false;
            // Wave 2 and levels 12 and 15 are boss stages. Clearing one plays the clear story, and
            // the loop continues so the next level's intro and invite run during this same entry.
            if (BundlePackage.story.waveIndex == 2 || BundlePackage.story.value.storyLevel == 12 || BundlePackage.story.value.storyLevel == 15)
            {
                yield return new WaitForSeconds(1f);
                BundlePackage.story.StoryClear();
                yield return StartCoroutine(IEStory());
                yield return new WaitForSeconds(1f);
                isClearMember = true;
            }
            
            // Every cleared stage advances the level; only the boss branch keeps the loop going.
            save.isReadStory = false;
            save.storyLevel++;

            // Clearing the final level 12 skips past 13 and 14 (12 -> 13 -> 15), refills HP, adds
            // a clear for this difficulty to the user record and plays the credits.
            if (save.storyLevel == 13)
            {
                save.storyLevel = 15;
                save.hp = save.maxHp;
                save.musicState = MUSIC_STATE.Challenge;
                BundlePackage.story.SaveStory();

                // The clear counter array is indexed by the difficulty enum's integer value.
                BundlePackage.userRecord.storyClearCount[(int)BundlePackage.story.value.difficult]++;
                BundlePackage.userRecord.Save();
                Fader.Instance.FadeIn();
                EndingCredit credit = Instantiate(creditPrefab);
                yield return StartCoroutine(credit.StartCredit());
                yield return new WaitForSeconds(1.2f);
                Destroy(credit.gameObject);
            }

            // Ordinary clears stop here. Boss clears reset musicState before looping, so the stage
            // is not treated as cleared a second time.
            if (isClearMember == false)
            {
                break;
            }

            save.musicState = MUSIC_STATE.Challenge;
            BundlePackage.story.SaveStory();
        }

        // The hub is built only once progression has settled.
        StartCoroutine(StartMain());
    }

    /// <summary>
    /// Builds the hub for the current stage and then hands input over to IEUpdate. A retry starts
    /// from the HP recorded at the previous entry: after a failure, hp is restored from failHp, and
    /// failHp is then set to the current hp in every case. For example, 5 is recorded, the player
    /// fails at 2, and the retry starts again at 5.
    /// </summary>
    private IEnumerator StartMain()
    {
        if (save.isBeforeFail)
        {
            save.hp = save.failHp;
        }
        save.failHp = save.hp;

        // Order matters. OnSetupContent resets the closet before OnSetupMusic writes
        // closet.gameMode, and OnSetupPreview reads the playBundle that OnSetupMusic picks.
        OnSetupContent();
        OnSetupMusic();
        OnSetupMember();
        OnSetupPreview();

        Windows.OpenWindow(gameObject);

        // Saved as Challenge before play, so the next Start does not take this stage as cleared
        // unless something sets Clear again.
        BundlePackage.story.value.musicState = MUSIC_STATE.Challenge;
        BundlePackage.story.SaveStory();

        yield return new WaitForSeconds(0.25f);
        talkAnim.PlayText(mainTalk);
        yield return new WaitForSeconds(0.25f);
        OptionHandler.Instance.gameObject.SetActive(true);
        Fader.Instance.FadeIn();
        yield return new WaitForSeconds(0.5f);
        yield return StartCoroutine(IETutorialAndPopup());
        yield return new WaitForSeconds(0.2f);

        //옵션 팝업
        if (save.isBeforeFail)
        {
            // A one-step downgrade is offered after a failure only when the song's mode is above
            // the threshold for its difficulty. Hell has no case here, so the offer never appears
            // on Hell.
            var mode = playBundle.sheet.mode;
            if ((save.difficult == STORY_DIFFICULT.Easy && mode > MODE.Messi) ||
                (save.difficult == STORY_DIFFICULT.Normal && mode > MODE.Messi) ||
                (save.difficult == STORY_DIFFICULT.Hard && mode >= MODE.Wakgood) ||
                (save.difficult == STORY_DIFFICULT.Trials && mode >= MODE.Minsu))
            {
                bool isSelect = false;

                // Choice 0 lowers the mode one step, counts it in downLevelCount (which
                // OnSetupMusic applies on later entries) and refreshes the info panel; any choice
                // releases the wait below.
                Singleton<Popup>.Instance.Show("<size=120%>알잘딱</size>\n난이도를 한 단계 내릴까요?", "킹아", "싫어", (index) =>
                {
                    if (index == 0)
                    {
                        playBundle.ChangeMode(true);
                        save.downLevelCount++;
                        SetupMusicInfo(playBundle);
                        Singleton<SystemPopup>.Instance.Show("난이도가 한 단계 내려갔습니다.");
                    }
                    isSelect = true;
                });

                while (isSelect == false)
                {
                    yield return null;
                }
            }
        }


        Windows.CloseWindow(gameObject);
        AudioManager.Instance.SwitchMute(false);

        // IEUpdate takes over input until Return starts the song.
        StartCoroutine(IEUpdate());
    }

    /// <summary>
    /// Picks the wave's song and mode. The base mode comes from GetModes at storyLevel; holding the
    /// Subscribe card lowers it one step, then downLevelCount lowers it further, with each step
    /// clamped to Messi..Minsu. For example, a base mode one above Messi, plus the card and a
    /// downLevelCount of 2, ends at Messi.
    /// </summary>
    public void OnSetupMusic()
    {
        var modes = BundlePackage.story.GetModes(BundlePackage.story.value.difficult);
        var mode = modes[BundlePackage.story.value.storyLevel].Item1;
        if (BundlePackage.story.GetHaveCard(CARD.Subscribe) != null)
        {
            if (mode > MODE.Messi)
            {
                mode = (MODE)Mathf.Clamp((int)mode - 1, (int)MODE.Messi, (int)MODE.Minsu);
            }
        }

        int downLevelCount = BundlePackage.story.value.downLevelCount;
        if (downLevelCount > 0)
        {
            mode = (MODE)Mathf.Clamp((int)mode - downLevelCount, (int)MODE.Messi, (int)MODE.Minsu);
        }

        // Item2 of the level's tuple switches PLUS game mode on.
        BundlePackage.closet.gameMode = modes[BundlePackage.story.value.storyLevel].Item2 ? GAMEMODE.PLUS : GAMEMODE.OFF;
        var stage = BundlePackage.story.GetCurrentStage();
        // The song is the stage's readyList entry at waveIndex; First throws if no bundle has that
        // rootFileName.
        playBundle = BundlePackage.allBundles.Where(b => b.rootFileName == stage.readyList[BundlePackage.story.waveIndex]).First();
        playBundle.ChangeMode(mode);

        SetupMusicInfo(playBundle);
    }

    /// <summary>
    /// StoryMain selects the hub dialogue. A single row shows a static member, with the panel
    /// sprite taken by stage category; more than one row starts the rotating MemberLoop.
    /// </summary>
    private void OnSetupMember()
    {
        BundlePackage.story.StoryMain();
        var rows = BundlePackage.story.GetStory();
        var row = rows[0];
        mainTalk = row.talk;

        if (rows.Length <= 1)
        {
            charactorImage.sprite = BundlePackage.resourceBundle.GetMemberSprite(row.sprite1);
            talkPanelImage.sprite = talkSprites[(int)BundlePackage.story.GetCurrentStage().category];
        }
        else
        {
            StartCoroutine(MemberLoop(rows));
        }
    }

    /// <summary>
    /// Every 3 seconds, fades the member group out over fadeTime, swaps in the next row's sprite
    /// and talk (wrapping back to row 0), then fades it in again. time starts at fadeTime, so the
    /// first fade-out begins from full alpha.
    /// </summary>
    private IEnumerator MemberLoop(StoryRow[] storyRows)
    {
        float fadeTime = 0.5f;
        float time = fadeTime;
        int index = 0;
        charactorImage.sprite = BundlePackage.resourceBundle.GetMemberSprite(storyRows[index].sprite1);
        talkPanelImage.sprite = talkSprites[index];
        while (true)
        {
            index++;
            if (index >= storyRows.Length)
            {
                index = 0;
            }

            yield return new WaitForSeconds(3);

            // The clamp keeps time within 0..fadeTime. The fade ends when time reaches 0, and the
            // next lines then force exact end values.
            while ((time = Mathf.Clamp(time - Time.deltaTime, 0, fadeTime)) > 0)
            {
                memberGroup.alpha = time / fadeTime;
                yield return null;
            }
            time = 0;
            memberGroup.alpha = 0;
            charactorImage.sprite = BundlePackage.resourceBundle.GetMemberSprite(storyRows[index].sprite1);
            talkPanelImage.sprite = talkSprites[index];
            talkAnim.PlayText(storyRows[index].talk);

            while ((time = Mathf.Clamp(time + Time.deltaTime, 0, fadeTime)) < fadeTime)
            {
                memberGroup.alpha = time / fadeTime;
                yield return null;
            }
            memberGroup.alpha = 1;
        }
    }

    /// <summary>
    /// Writes the stage title and activates exactly one wave image. Below level 12 the title reads
    /// "Level n" (or "BOSS n" on Hell) and the image is waveIndex, or 5 on Hell. Level 12 is
    /// "Final" with image 3; anything higher is "Level ???" with image 4. For example, storyLevel 4
    /// on Normal reads "Level 5". waveImages needs at least six entries.
    /// </summary>
    private void OnSetupContent()
    {
        BundlePackage.closet.Reset();
        BundlePackage.closet.isShowCharacterImage = false;

        // A difficulty without a case leaves the suffix empty.
        var difficult = string.Empty;
        switch (BundlePackage.story.value.difficult)
        {
            case STORY_DIFFICULT.Easy:
                difficult = " (쉬움)";
                break;
            case STORY_DIFFICULT.Normal:
                difficult = " (보통)";
                break;
            case STORY_DIFFICULT.Hard:
                difficult = " (어려움)";
                break;
            case STORY_DIFFICULT.Trials:
                difficult = " (시련)";
                break;
            case STORY_DIFFICULT.Hell:
                difficult = " (악몽)";
                break;
        }

        int storyLevel = BundlePackage.story.value.storyLevel;
        int waveImageIndex = 0;
        if (storyLevel < 12)
        {
            waveImageIndex = BundlePackage.story.waveIndex;
            var category = MemberConvert.ToKorea(BundlePackage.story.GetCurrentStage().category);

            if (BundlePackage.story.value.difficult == STORY_DIFFICULT.Hell)
            {
                // Integer division groups levels in threes, e.g. storyLevel 5 gives BOSS 2.
                stageText.text = $"BOSS {(storyLevel + 1) / 3} - {category}{difficult}";
            }
            else
            {
                stageText.text = $"Level {storyLevel + 1} - {category}{difficult}";
            }
        }
        else if (storyLevel == 12)
        {
            var category = MemberConvert.ToKorea(BundlePackage.story.GetCurrentStage().category);
            stageText.text = $"Final - {category}{difficult}";
            waveImageIndex = 3;
        }
        else
        {
            stageText.text = $"Level ???{difficult}";
            waveImageIndex = 4;
        }

        // All images are cleared first so only the chosen one shows.
        for (int i = 0; i < waveImages.Length; i++)
        {
            waveImages[i].SetActive(false);
        }

        var isHell = BundlePackage.story.value.difficult == STORY_DIFFICULT.Hell;
        if (BundlePackage.story.value.storyLevel < 12)
        {
            waveImages[isHell ? 5 : waveImageIndex].SetActive(true);
        }
        else
        {
            waveImages[waveImageIndex].SetActive(true);
        }

        storyLife.UpdateLifeState();
    }


    /// <summary>
    /// The fade-in and playback wait for prepareCompleted instead of starting right away.
    /// </summary>
    private void OnSetupPreview()
    {
        previewVideo.url = playBundle.previewUrl;
        previewVideo.Prepare();
        previewVideo.prepareCompleted += (VideoPlayer video) => 
        {
            Fader.Instance.FadeIn();
            previewVideo.Play();
        };
    }

    /// <summary>
    /// Shows at most one tutorial the user has not yet seen, in priority order: Hell entry, first
    /// wave, boss wave, plus mode. On Hell only the Hell tutorial is ever checked. When no tutorial
    /// runs, boss stages and level 15 show a banner instead.
    /// </summary>
    private IEnumerator IETutorialAndPopup()
    {

        StoryTutorial tutorial = null;
        var modes = BundlePackage.story.GetModes(BundlePackage.story.value.difficult);
        var mode = modes[BundlePackage.story.value.storyLevel];

        if (BundlePackage.story.value.difficult == STORY_DIFFICULT.Hell)
        {
            if (BundlePackage.user.IsTutorial(TUTORIAL.Story_Entry_Hell) == false)
            {
                tutorial = hellTutorial;
            }
        }
        else if (BundlePackage.story.waveIndex == 0 && BundlePackage.user.IsTutorial(TUTORIAL.Story_Entry) == false)
        {
            tutorial = mainTutorial;
        }
        else if (BundlePackage.story.waveIndex == 2 && BundlePackage.user.IsTutorial(TUTORIAL.Story_Boss) == false)
        {
            tutorial = bossTutorial;
        }
        else if (mode.Item2 && BundlePackage.user.IsTutorial(TUTORIAL.PlusMode) == false)
        {
            tutorial = plusTutorial;
        }

        // Waits for the tutorial's end callback, then pauses briefly before the downgrade popup.
        if (tutorial != null)
        {
            bool isEndTutorial = false;
            tutorial.gameObject.SetActive(true);
            tutorial.OnStartTutorial(() => isEndTutorial = true);
            while (isEndTutorial == false)
            {
                yield return null;
            }
            yield return new WaitForSeconds(0.4f);
        }
        else if (BundlePackage.story.waveIndex == 2 || save.storyLevel == 12)
        {
            Singleton<SystemPopup>.Instance.Show("<size=150%>BOSS STAGE</size>");
        }
        else if (save.storyLevel == 15)
        {
            Singleton<SystemPopup>.Instance.Show("<size=150%>HIDDEN BOSS STAGE</size>");
        }
    }

    /// <summary>
    /// Runs each frame while no window is open and input is unlocked: holding Tab shows the card
    /// panel, Alpha1 and Alpha2 change speed by -1 and +1, and Return plays the song and leaves the
    /// loop, after which the card panel is hidden.
    /// </summary>
    private IEnumerator IEUpdate()
    {
        while (true)
        {
            if (Windows.isShowing == false && isLockInput == false)
            {
                cardPanel.SwitchPanel(Input.GetKey(KeyCode.Tab));

                switch (InputPressed.UpdateSpeed())
                {
                    case KeyCode.Alpha1:
                        OnChangeSpeed(-1);
                        break;
                    case KeyCode.Alpha2:
                        OnChangeSpeed(1);
                        break;
                }

                if (Input.GetKeyDown(KeyCode.Return))
                {
                    PlayMusic(playBundle);
                    break;
                }
            }
            yield return null;
        }

        cardPanel.SwitchPanel(false);
    }
}
