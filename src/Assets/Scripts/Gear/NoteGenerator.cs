/*
 * Runs one play session on top of the shared generator. It sets hp and damage by sheet mode,
 * registers equipped cards, counts down a start delay, then starts the music and scrolls the
 * notes. Judgement reports back through OnNoteHit, OnNoteMiss and OnEndJudgement, which heal, deal
 * damage, fire card effects, and decide between game over and clear. A clear records scores and
 * achievements before fading to the result scene. The option menu pauses and resumes the whole
 * session through isPauseGame and the music.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Lordetra.UserRecord;

public class NoteGenerator : Generator
{
    public static NoteGenerator Instance { get; set; }

    /// <summary>
    /// Written from outside this class; read only when a clear is recorded, to award the
    /// random-play achievement.
    /// </summary>
    public static bool isPlayRandomMusic { private get; set; }

    [Header("Play")]
    [SerializeField]
    private GameObject videoImage;

    [SerializeField]
    protected GameObject autoModePanel;

    [SerializeField]
    protected GameOver gameOver;

    [Header("Item")]
    [SerializeField]
    protected CardActivator cardActivator;
    
    [SerializeField]
    protected CardSe cardSe;

    /// <summary>
    /// Seconds of pre-roll before the music starts; the value is copied into Music and counted down
    /// there.
    /// </summary>
    protected float startDelayTime = 2.2f;
    protected bool isStartGame = false;
    protected bool isGameOver = false;
    protected bool isGameClear = false;

    /// <summary>
    /// hp falls by damage on each unshielded miss; cards can change maxHp and damage during play.
    /// </summary>
    protected int hp, maxHp, damage;
    protected bool isGodMode;
    /// <summary>
    /// shieldTime holds the remaining invulnerability in seconds; shield counts the charges left.
    /// </summary>
    protected float shieldTime;
    protected int shield;

    protected Dictionary<CARD, HaveCard> activeCards;
    private bool isActiveWater;

    public event Action onPauseGame;
    public event Action onUnpauseGame;

    protected void Awake()
    {
        base.Awake();

        // Whichever generator wakes last overwrites the static Instance.
        Instance = this;

        gameOver.gameObject.SetActive(false);
        autoModePanel.SetActive(false);

        activeCards = new Dictionary<CARD, HaveCard>();
    }

    private void Start()
    {
        base.Start();

        SetMain();
    }

    protected virtual void SetMain()
    {
        autoModePanel.SetActive(BundlePackage.closet.gameMode == GAMEMODE.AUTO);

        judgement.SwitchAutoPlay(BundlePackage.closet.gameMode == GAMEMODE.AUTO);
    }

    protected override void StartGenerator()
    {
        if (LoadingFader.Instance == null)
        {
            Fader.Instance.FadeIn();
        }
        else
        {
            LoadingFader.Instance.FadeOut();
        }

        videoImage.SetActive(false);

        var mode = BundlePackage.user.selectedBundle.sheet.mode;
        // Any mode not listed leaves hp, maxHp and damage at zero, so the first unshielded miss
        // ends the game.
        switch (mode)
        {
            case MODE.Messi:
                hp = maxHp = 400;
                damage = 20;
                break;
            case MODE.Angel:
                hp = maxHp = 720;
                damage = 40;
                break;
            case MODE.Wakgood:
            case MODE.Minsu:
                hp = maxHp = 840;
                damage = 60;
                break;
        }

        gearBack.UpdateHp(hp, maxHp);

        OnInitActiveCard();

        SetupGenerator(BundlePackage.user.selectedBundle);

        SetPositionForce();

        StartCoroutine(IEPlayGame());
    }

    protected virtual void OnInitActiveCard()
    {
        // Cards apply only when the closet allows equipment for this sheet's mode; AddActiveCard
        // skips null lookups.
        if (BundlePackage.closet.IsEquipMode(BundlePackage.user.selectedBundle.sheet.mode))
        {
            AddActiveCard(BundlePackage.closet.GetHaveCard(CARD.Noobpro2));
            AddActiveCard(BundlePackage.closet.GetHaveCard(CARD.Snail2));
            AddActiveCard(BundlePackage.closet.GetHaveCard(CARD.Tree2));
            AddActiveCard(BundlePackage.closet.GetHaveCard(CARD.TrueEye2));
            AddActiveCard(BundlePackage.closet.GetHaveCard(CARD.Bmw2));
            AddActiveCard(BundlePackage.closet.GetHaveCard(CARD.Tool2));
            AddActiveCard(BundlePackage.closet.GetHaveCard(CARD.Water2));
            AddActiveCard(BundlePackage.closet.GetHaveCard(CARD.Wakcho2));

            if (IsExistCard(CARD.Noobpro2))
            {
                Card card = BundlePackage.resourceBundle.GetCardEquip(CARD.Noobpro2);
                judgement.AddNoobProCard(CARD.Noobpro2, card.Value);
            }
            // Any jenihun card lengthens the pre-roll by 1.5 s, for example from 2.2 s to 3.7 s.
            if (BundlePackage.closet.jenihunCard.Count > 0)
            {
                startDelayTime += 1.5f;
            }
        }
    }

    protected void AddActiveCard(HaveCard card)
    {
        if (card != null)
        {
            // Dictionary.Add throws if the same card id is added twice.
            activeCards.Add(card.id, card);
        }
    }

    protected bool IsExistCard(CARD id)
    {
        return activeCards.ContainsKey(id);
    }

    public virtual void ActiveCard(CARD id)
    {
        // Returns before any sound or effect when the card isn't registered, so callers can fire
        // any card unconditionally.
        if (!IsExistCard(id)) return;

        var card = BundlePackage.resourceBundle.GetCardEquip(id);
        cardSe.PlaySE("ActiveCard");
        switch (id)
        {
            case CARD.Noobpro2:
                cardActivator.ActivateCard(activeCards[CARD.Noobpro2]);
                break;
            case CARD.Snail2:
                // Heals a percentage of maxHp, capped at maxHp; for example, maxHp 400 with Value
                // 10 heals 40.
                int recovery = Mathf.RoundToInt(maxHp * card.Value * 0.01f);
                hp = Mathf.Clamp(hp + recovery, 0, maxHp);
                gearBack.UpdateHp(hp, maxHp);
                cardActivator.ActivateCard(activeCards[CARD.Snail2]);
                cardSe.PlaySE("Recovery");
                break;
            case CARD.Tree2:
                // Spends one shield charge for 5 s of invulnerability; Update counts the time down
                // and OnNoteMiss checks it.
                shield--;
                shieldTime = 5;
                cardActivator.ActivateCard(activeCards[CARD.Tree2]);
                cardSe.ShieldEffect();
                cardSe.PlaySE("ShieldActive");
                break;
            case CARD.TrueEye2:
                judgement.UpdateJudgeMillSecRate(card.Value);
                cardActivator.ActivateCard(activeCards[CARD.TrueEye2]);
                break;
            case CARD.Bmw2:
                // Raises hp and maxHp by the same percentage of current hp; for example, hp 720
                // with Value 10 adds 72 to both.
                int increase = Mathf.RoundToInt(hp * card.Value * 0.01f);
                hp += increase;
                maxHp += increase;
                cardActivator.ActivateCard(activeCards[CARD.Bmw2]);
                break;
            case CARD.Tool2:
                // Cuts damage by a rounded percentage; for example, damage 60 with Value 25
                // becomes 45.
                damage -= Mathf.RoundToInt(damage * card.Value * 0.01f);
                cardActivator.ActivateCard(activeCards[CARD.Tool2]);
                break;
            case CARD.Water2:
                // Doubles the heal per good-or-better hit in OnNoteHit.
                isActiveWater = true;
                cardActivator.ActivateCard(activeCards[CARD.Water2]);
                break;
            case CARD.Wakcho2:
                // God mode keeps CheckGameOver from ending the game.
                isGodMode = true;
                cardActivator.ActivateCard(activeCards[CARD.Wakcho2]);
                break;
        }
    }

    private IEnumerator IEPlayGame()
    {
        music.startDelayTime = startDelayTime;

        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        // Resets both players to time 0 before judgement receives the note list.
        music.OnStopMusic();

        judgement.SetupNote(noteList);

        yield return new WaitForSeconds(1f);

        OnPlayGame();

        // Lowering music.startDelayTime shrinks the offset in currentSec and currentSample, so
        // note time climbs toward zero while the audio is still stopped. Pausing freezes this
        // countdown.
        while (music.startDelayTime > 0)
        {
            if (!isPauseGame)
            {
                music.startDelayTime = Mathf.Clamp(music.startDelayTime - Time.deltaTime, 0, startDelayTime);
            }
            yield return null;
        }
        isStartGame = true;
        // Positions are forced once more at zero delay before UpdateMove takes over in Update.
        SetPositionForce();
        videoImage.SetActive(true);
        music.OnPlayMusic();
    }
    
    protected virtual void OnPlayGame()
    {
        // Shield charges come from the card's Value. The four passive cards below fire now and do
        // nothing unless registered.
        if (IsExistCard(CARD.Tree2))
        {
            shield = BundlePackage.resourceBundle.GetCardEquip(CARD.Tree2).Value;
        }

        ActiveCard(CARD.TrueEye2);
        ActiveCard(CARD.Bmw2);
        ActiveCard(CARD.Tool2);
        ActiveCard(CARD.Water2);

        if (BundlePackage.closet.IsEquipMode(BundlePackage.user.selectedBundle.sheet.mode))
        {
            if (BundlePackage.closet.jenihunCard.Count > 0)
                StartCoroutine(JenihunSe());
        }
    }

    private IEnumerator JenihunSe()
    {
        yield return new WaitForSeconds(0.3f);

        SystemPopup.Instance.Show("제니훈 카드가 적용되었습니다.");
        AudioManager.Instance.PlaySe(AudioManager.SE.Jenihun);
    }

    protected virtual void Update()
    {
        // Nothing runs until Music has a bundle set up.
        if (!music.isSetMusic) return;

        // Notes scroll only after the countdown and while unpaused; otherwise their positions are
        // recomputed directly each frame.
        if (!isPauseGame && isStartGame)
        {
            UpdateMove();
        }
        else
        {
            SetPositionForce();
        }

        if (shieldTime > 0)
        {
            shieldTime = Mathf.Clamp(shieldTime - Time.deltaTime, 0, 99);
        }

        if (!isGameOver && !isGameClear)
        {
            ShowingNote();
            ChangeSpeed();
        }
    }

    private int hitCount;
    public virtual void OnNoteHit(JUDGE judge, int combo)
    {
        if (isGameOver)
            return;
        hitCount++;
        // After 150 hits, the next hit taken while hurt tries Snail2. The counter resets even if
        // the card isn't equipped, and it keeps growing while hp is full.
        if (hitCount >= 150 && hp < maxHp)
        {
            hitCount = 0;
            ActiveCard(CARD.Snail2);
            gearBack.UpdateHp(hp, maxHp);
        }

        if (hp < maxHp)
        {
            // Perfect, Great and Good heal 1 hp, or 2 with Water2 active; other judges heal
            // nothing.
            if (judge == JUDGE.Perfect || judge == JUDGE.Great || judge == JUDGE.Good)
            {
                hp = Mathf.Clamp(hp + (isActiveWater ? 2 : 1), 0, maxHp);
                gearBack.UpdateHp(hp, maxHp);
            }
        }
    }

    public void OnNoteMiss()
    {
        if (isGameOver)
            return;
        // During shieldTime a miss costs nothing. Otherwise, a remaining charge is spent instead
        // of hp and the method returns before the game-over check. A plain miss at hp 400 with
        // damage 20 leaves 380.
        if (shieldTime <= 0)
        {
            if (shield > 0)
            {
                ActiveCard(CARD.Tree);
                ActiveCard(CARD.Tree2);
                return;
            }
            hp = Mathf.Clamp(hp - damage, 0, maxHp);
            gearBack.UpdateHp(hp, maxHp);
        }

        CheckGameOver();
    }

    protected virtual void CheckGameOver()
    {
        // At 0 hp, an unused Wakcho2 fires once. After that, god mode prevents game over for the
        // rest of the session, while the clamp holds hp at 0.
        if (hp <= 0)
        {
            if (!isGodMode && IsExistCard(CARD.Wakcho2))
            {
                ActiveCard(CARD.Wakcho2);
                isGodMode = true;
            }

            if (!isGodMode)
            {
                OnGameOver();
            }
        }
    }

    protected void OnGameOver()
    {
        isGameOver = true;
        // Disabling judgement stops further hit and miss reports from reaching this session.
        judgement.enabled = false;
        OptionHandler.SwitchLock(true);

        GearEffecter.Instance.OnGameOver();

        gameOver.gameObject.SetActive(true);
        gameOver.OnGameOver();
    }

    public virtual void OnEndJudgement()
    {
        // Only the first end signal is handled, and none is handled after a game over, so the wait
        // coroutine never starts twice.
        if (isGameOver || isGameClear) return;

        isGameClear = true;
        StartCoroutine(IEWaitEndMusic());
    }

    protected IEnumerator IEWaitEndMusic()
    {
        OptionHandler.SwitchLock(true);

        bool isNewRecord = false;

        bool isFullCombo = Judgement.result.IsFullCombo();
        if (isFullCombo)
        {
            GearEffecter.Instance.OnFullCombo(Judgement.result.IsPerfect());
        }

        // Story mode records no score. Auto mode replaces the result with a Noob-rank score and
        // awards no achievements.
        if (!BundlePackage.user.isStoryMode)
        {
            if(BundlePackage.closet.gameMode == GAMEMODE.AUTO)
            {
                Judgement.result.Setup(new ScoreBase(RANK.Noob));
            }
            else
            {
                MusicBundle musicBundle = BundlePackage.user.selectedBundle;
                isNewRecord = BundlePackage.userRecord.OnRecord(Judgement.result, musicBundle, true, BundlePackage.closet.isPlusMode);
                if (isNewRecord)
                {
                    GearEffecter.Instance.OnNewScore();
                }

                if (Judgement.result.IsArchiveNooo(BundlePackage.closet.isPlusMode))
                {
                    BundlePackage.archivement.OnCheck(ARCHIVEMENT.Noooo);
                }

                BundlePackage.archivement.OnCheck(ARCHIVEMENT.OhMyEye);

                if (BundlePackage.closet.isPlusMode)
                {
                    BundlePackage.archivement.OnCheck(ARCHIVEMENT.RhythmGhost);
                }
                else
                {
                    BundlePackage.archivement.OnCheck(ARCHIVEMENT.WJPlayer);
                }

                BundlePackage.archivement.OnCheck(ARCHIVEMENT.WJStreamer);

                if (Judgement.result.noteScore.rate >= 99f)
                {
                    BundlePackage.archivement.OnCheck(ARCHIVEMENT.Ninety_nine);
                }

                if (isPlayRandomMusic)
                {
                    BundlePackage.archivement.OnCheck(ARCHIVEMENT.RandomPlayer);
                }

                if (musicBundle.mode == MODE.Wakgood)
                {
                    BundlePackage.archivement.OnCheck(ARCHIVEMENT.AlsoWakgood);
                }
                else if (musicBundle.mode == MODE.Minsu)
                {
                    BundlePackage.archivement.OnCheck(ARCHIVEMENT.SoManyMinsu);
                }

                if (Judgement.result.IsFullCombo())
                {
                    BundlePackage.archivement.OnCheck(ARCHIVEMENT.Thats_It);
                }

                // Playing the same song as last time advances SuperRepeat; a different song
                // becomes the new reference and resets that progress.
                if (BundlePackage.userRecord.repeatMusic == musicBundle.rootFileName)
                {
                    BundlePackage.archivement.OnCheck(ARCHIVEMENT.SuperRepeat);
                }
                else
                {
                    BundlePackage.userRecord.repeatMusic = musicBundle.rootFileName;
                    BundlePackage.archivement.OnResetArchive(ARCHIVEMENT.SuperRepeat);
                }

                // A speed at or beyond either bound awards the matching achievement; speeds in
                // between award neither.
                if (BundlePackage.user.UserSpeed <= User.MIN_USER_SPEED)
                {
                    BundlePackage.archivement.OnCheck(ARCHIVEMENT.Snail);
                }
                else if (BundlePackage.user.UserSpeed >= User.MAX_USER_SPEED)
                {
                    BundlePackage.archivement.OnCheck(ARCHIVEMENT.Waksrada);
                }

                BundlePackage.archivement.Save();
            }
        }
        else
        {
            if (BundlePackage.story.value.storyLevel == 12)
            {
                BundlePackage.archivement.OnCheck(ARCHIVEMENT.ThankYou);
            }
            else if (BundlePackage.story.value.storyLevel == 15)
            {
                // Clearing level 15 without god mode sets the hidden-clear flag; a god-mode clear
                // unsets it.
                if (!isGodMode)
                {
                    BundlePackage.archivement.OnCheck(ARCHIVEMENT.WhyClear);
                    StoryGenerator.isClearHidden = true;
                }
                else
                {
                    StoryGenerator.isClearHidden = false;
                }
            }
        }

        // A full combo or new record waits 2.2 s instead of 1.5 s, and the wait only drains while
        // the game is unpaused.
        float endWaitTime = (isFullCombo || isNewRecord) ? 2.2f : 1.5f;
        while (true)
        {
            if (!music.isPlaying)
            {
                videoImage.gameObject.SetActive(false);
            }

            if (!isPauseGame)
            {
                endWaitTime = Mathf.Clamp(endWaitTime - Time.deltaTime, 0, 10);
                if(endWaitTime <= 0)
                {
                    break;
                }
            }
            yield return null;
        }

        Fader.Instance.FadeOut(() =>
        {
            SceneManager.LoadScene("Result");
        });
    }

    public void OnOpenOption()
    {
        // Pauses the session even during the countdown; the music is paused only once the game has
        // started.
        isPauseGame = true;
        if (onPauseGame != null)
            onPauseGame();

        if (isStartGame)
        {
            music.OnPauseMusic();
        }
    }

    public void OnCloseOption(string command)
    {
        switch (command)
        {
            // Retry refreshes the selected bundle's music before reloading the game scene.
            case "retry":
                music.video.Pause();
                videoImage.gameObject.SetActive(false);
                Fader.Instance.FadeOut(()=>
                {
                    BundlePackage.user.selectedBundle.UpdateMusic(() =>
                    {
                        SceneManager.LoadScene("Game");
                    });
                });
                break;
            case "goSelect":
                music.video.Pause();
                Fader.Instance.FadeOut(() =>
                {
                    SceneManager.LoadScene("Main");
                });
                break;
            case "goStory":
                music.video.Pause();
                Fader.Instance.FadeOut(() =>
                {
                    SceneManager.LoadScene("StoryMain");
                });
                break;
            case "goTitle":
                music.video.Pause();
                Fader.Instance.FadeOut(() =>
                {
                    SceneManager.LoadScene("Title");
                });
                break;
            // Any unknown command behaves like continue. After the timer, the session unpauses and
            // resumes the music only if the countdown had finished.
            case "continue":
            default:
                GameTimer.Instance.StartTimer(() =>
                {
                    isPauseGame = false;
                    if (onUnpauseGame != null)
                        onUnpauseGame();

                    if (isStartGame)
                    {
                        music.OnPlayMusic();
                    }
                });
                break;
        }
    }
}
