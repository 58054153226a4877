/*
 * Story-mode note generator that layers bosses and cards on the base game. Awake picks the stage's
 * bosses and adds their start delay, StartGenerator loads HP from the story save, and
 * OnInitActiveCard and OnPlayGame register and apply held cards. When play begins, CheckBossSkill
 * runs some boss skills at once and queues others at sample positions, which Update fires as the
 * music passes them. Bosses, the queued samples, the HP taken by one boss and the saved note speed
 * are shared across these steps; OnEndJudgement, OnDestroy and quitting undo the temporary
 * changes.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class StoryGenerator : NoteGenerator
{
    /// <summary>
    /// Pairs a boss with the music sample at which its skill fires.
    /// </summary>
    private struct BossActiveSample
    {
        public STORY_CATEGORY boss;
        public int activeSample;

        public BossActiveSample(STORY_CATEGORY boss, int activeSample)
        {
            this.boss = boss;
            this.activeSample = activeSample;
        }
    }

    public static bool isClearHidden;
    [Header("Story")]
    [SerializeField]
    private BossSkillActive bossSkill;
    [SerializeField]
    private Image bossStanding;

    /// <summary>
    /// Bosses for this stage, filled in Awake and read when cards are set up and when play starts;
    /// an empty list means a stage without bosses.
    /// </summary>
    private List<STORY_CATEGORY> bosses;
    /// <summary>
    /// Skills still waiting to fire, sorted by sample so Update only checks the head; null until
    /// play starts.
    /// </summary>
    private List<BossActiveSample> bossActiveSample;
    /// <summary>
    /// Note speed from before a speed-changing boss; -1 means no change was made, so the restore
    /// paths leave the speed alone.
    /// </summary>
    private float beforeUserSpeed = -1;
    /// <summary>
    /// HP taken by the JINGBURGER skill, given back when judgement ends.
    /// </summary>
    private int removedHp;

    protected new void Awake()
    {
        base.Awake();
        Instance = this;
        SetBoss();
    }

    private void SetBoss()
    {
        bosses = new List<STORY_CATEGORY>();
        bossStanding.enabled = false;

        // Bosses appear only on wave index 2 or at story levels 12 and 15; every other stage keeps
        // an empty list.
        if (BundlePackage.story.waveIndex == 2 ||
            BundlePackage.story.value.storyLevel == 12 ||
            BundlePackage.story.value.storyLevel == 15)
        {
            if (BundlePackage.story.GetCurrentStage().category == STORY_CATEGORY.ISEDOL)
            {
                // Hell always fights the same five bosses.
                if (BundlePackage.story.value.difficult == STORY_DIFFICULT.Hell)
                {
                    bosses.AddRange(new STORY_CATEGORY[]
                    {
                        STORY_CATEGORY.INE,
                        STORY_CATEGORY.LILPA,
                        STORY_CATEGORY.JURURU,
                        STORY_CATEGORY.GOSEGU,
                        STORY_CATEGORY.VIICHAN,
                    });
                }
                else
                {
                    // Members 0 to 5 that were not picked as stages become bosses: stages with
                    // categories 0, 2 and 4 give bosses 1, 3 and 5.
                    var unselectedMembers = Enumerable.Range(0, 6).ToArray().Except(BundlePackage.story.value.stages.Select(s => (int)s.category)).ToArray();
                    bosses.AddRange(unselectedMembers.Select(index => (STORY_CATEGORY)index).ToArray());
                }
            }
            else
            {
                    // Any other stage fights its own member, whose standing image is shown only
                    // below level 12.
                    bosses.Add(BundlePackage.story.GetCurrentStage().category);
                    if (BundlePackage.story.value.storyLevel < 12)
                    {
                        bossStanding.sprite = BundlePackage.resourceBundle.GetMemberSprite($"{bosses[0].ToKey()}01");
                        bossStanding.enabled = true;
                    
                }
            }
            // Holding the Wakcho card cuts each boss's added delay to one second.
            var isExistGarden = BundlePackage.story.GetHaveCard(CARD.Wakcho) != null;

            // Delays add up per boss: a Hell ISEDOL stage without Wakcho gains 3 each for INE,
            // GOSEGU and VIICHAN, 9 in all, while LILPA and JURURU add nothing because their
            // skills are queued for later in the song.
            foreach (var boss in bosses)
            {
                switch (boss)
                {
                    case STORY_CATEGORY.JINGBURGER:
                        startDelayTime += isExistGarden ? 1 : 4;
                        break;
                    case STORY_CATEGORY.INE:
                    case STORY_CATEGORY.VIICHAN:
                        startDelayTime += isExistGarden ? 1 : 3;
                        break;
                    case STORY_CATEGORY.GOSEGU:
                        startDelayTime += isExistGarden ? 1 : 3;
                        // GOSEGU also locks speed changes while its skill controls the note speed.
                        isLockChangeSpeed = true;
                        break;
                }
            }

            var standingRect = bossStanding.GetComponent<RectTransform>();
            var currentPoint = BundlePackage.setting.GetGearPosition(out _);
            // Mirrors the standing image according to which side the gear sits on.
            standingRect.FlipLocalX(currentPoint == (int)Point.Left);
        }
    }

    /// <summary>
    /// Left empty so the base SetMain work is skipped in story mode.
    /// </summary>
    protected override void SetMain()
    {
    }

    protected override void StartGenerator()
    {
        base.StartGenerator();
        // HP carries over from the story save; damage starts at 10, and the Tool card can lower it
        // later.
        maxHp = BundlePackage.story.value.maxHp;
        hp = BundlePackage.story.value.hp;
        damage = 10;
        gearBack.UpdateHp(hp, maxHp);
    }

    protected override void OnInitActiveCard()
    {
        // The boss skill display stays hidden until a boss skill actually fires.
        bossSkill.gameObject.SetActive(false);

        // Wakcho is registered only on boss stages, where ActiveBoss uses it to cancel a skill.
        if (bosses.Count > 0)
        {
            AddActiveCard(BundlePackage.story.GetHaveCard(CARD.Wakcho));
        }

        // With JINGBURGER as a boss and no Wakcho, none of the other held cards are registered, so
        // none of them can trigger in this stage.
        if (bosses.Contains(STORY_CATEGORY.JINGBURGER) == false || IsExistCard(CARD.Wakcho))
        {
            AddActiveCard(BundlePackage.story.GetHaveCard(CARD.Break));
            AddActiveCard(BundlePackage.story.GetHaveCard(CARD.Tree));
            AddActiveCard(BundlePackage.story.GetHaveCard(CARD.Snail));
            AddActiveCard(BundlePackage.story.GetHaveCard(CARD.TrueEye));
            AddActiveCard(BundlePackage.story.GetHaveCard(CARD.FalseEye));
            AddActiveCard(BundlePackage.story.GetHaveCard(CARD.Penchi));
            AddActiveCard(BundlePackage.story.GetHaveCard(CARD.Tool));
            AddActiveCard(BundlePackage.story.GetHaveCard(CARD.Noobpro));

            // Noobpro's value at its card level is also passed to Judgement.
            if (IsExistCard(CARD.Noobpro))
            {
                var card = BundlePackage.resourceBundle.GetCard(CARD.Noobpro, activeCards[CARD.Noobpro].level);
                Judgement.Instance.AddNoobProCard(CARD.Noobpro, card.Value);
            }
        }
    }

    private IEnumerator CheckBossSkill()
    {
        bossActiveSample = new List<BossActiveSample>();
        // Two skill slots fall at 20 to 30 percent and 60 to 70 percent of the song; for a song of
        // 1,000,000 samples they might be 250,000 and 650,000.
        var randomSample = new List<int>
        {
            (int)(music.maxSample * Random.Range(0.2f, 0.3f)),
            (int)(music.maxSample * Random.Range(0.6f, 0.7f))
        };
        // With both LILPA and JURURU there are four slots, shuffled so each boss takes two random
        // ones; with only one of them, that boss takes the early and the late slot in order.
        if (bosses.Contains(STORY_CATEGORY.LILPA) && bosses.Contains(STORY_CATEGORY.JURURU))
        {
            randomSample.Add((int)(music.maxSample * Random.Range(0.4f, 0.5f)));
            randomSample.Add((int)(music.maxSample * Random.Range(0.8f, 0.9f)));
            randomSample.Shuffle(50);
        }

        foreach (var boss in bosses)
        {
            // These bosses fire right away and one at a time, since each ActiveBoss run is awaited
            // before the next boss.
            switch (boss)
            {
                case STORY_CATEGORY.INE:
                case STORY_CATEGORY.JINGBURGER:
                case STORY_CATEGORY.GOSEGU:
                case STORY_CATEGORY.VIICHAN:
                    yield return StartCoroutine(ActiveBoss(boss));
                    break;
                case STORY_CATEGORY.LILPA:
                case STORY_CATEGORY.JURURU:
                    // Each of these bosses takes the first two remaining slots.
                    for (int i = 0; i < 2; i++)
                    {
                        bossActiveSample.Add(new BossActiveSample(boss, randomSample[0]));
                        randomSample.RemoveAt(0);
                    }
                    break;
                case STORY_CATEGORY.WAKGOOD:
                    // WAKGOOD has no skill at start; on Hell it switches judgement to Hell mode.
                    if (BundlePackage.story.value.difficult == STORY_DIFFICULT.Hell)
                    {
                        Judgement.Instance.SetupHellMode();
                    }
                    break;
            }
        }

        if (bossActiveSample.Count > 0)
        {
            // Sorted by sample so the earliest queued skill sits at the head.
            bossActiveSample = bossActiveSample.OrderBy(b => b.activeSample).ToList();
        }
    }

    protected override void OnPlayGame()
    {
        // Boss handling starts only on boss stages, using the list built in Awake.
        if (bosses.Count() > 0)
        {
            StartCoroutine(CheckBossSkill());
        }

        if (IsExistCard(CARD.Tree))
        {
            // The Tree card's value is the number of shields for this song.
            shield = BundlePackage.resourceBundle.GetCard(CARD.Tree, activeCards[CARD.Tree].level).Value;
        }

        // These three cards apply once at play start; the others fire on events such as combos,
        // game over or clear.
        ActiveCard(CARD.TrueEye);
        ActiveCard(CARD.FalseEye);
        ActiveCard(CARD.Tool);
    }

    public override void ActiveCard(CARD id)
    {
        // Cards that are not registered do nothing, so callers can trigger any card without
        // checking first.
        if (IsExistCard(id) == false)
        {
            return;
        }
        var card = BundlePackage.resourceBundle.GetCard(id, activeCards[id].level);
        cardSe.PlaySE("ActiveCard");

        switch (id)
        {
            case CARD.Wakcho:
                cardActivator.ActivateCard(activeCards[CARD.Wakcho]);
                break;
            case CARD.Noobpro:
                cardActivator.ActivateCard(activeCards[CARD.Noobpro]);
                break;
            case CARD.Snail:
                // Heals a rounded percentage of max HP: a value of 10 with a max of 200 adds 20,
                // capped at the max.
                var addHp = Mathf.RoundToInt(maxHp * (card.Value * 0.01f));
                hp = Mathf.Clamp(hp + addHp, 0, maxHp);
                gearBack.UpdateHp(hp, maxHp);
                cardActivator.ActivateCard(activeCards[CARD.Snail]);
                cardSe.PlaySE("Recovery");
                break;
            case CARD.Tree:
                // Spends one of the shields counted at play start and starts a five-unit shield
                // time.
                shield--;
                shieldTime = 5;
                cardActivator.ActivateCard(activeCards[CARD.Tree]);
                cardSe.ShieldEffect();
                cardSe.PlaySE("ShieldActive");
                break;
            case CARD.TrueEye:
                // TrueEye raises the judge rate by its value, and FalseEye lowers it by its value.
                Judgement.Instance.UpdateJudgeMillSecRate(card.Value);
                cardActivator.ActivateCard(activeCards[CARD.TrueEye]);
                break;
            case CARD.FalseEye:
                Judgement.Instance.UpdateJudgeMillSecRate(-card.Value);
                cardActivator.ActivateCard(activeCards[CARD.FalseEye]);
                break;
            case CARD.Break:
                hp = maxHp;
                gearBack.UpdateHp(hp, maxHp);
                cardSe.BreakEffect();
                cardActivator.ActivateCard(activeCards[CARD.Break]);
                break;
            case CARD.Tool:
                // Lowers damage from the base of 10: a value of 3 leaves 7.
                damage -= card.Value;
                cardActivator.ActivateCard(activeCards[CARD.Tool]);
                break;
            case CARD.Penchi:
                // Uses the same percentage heal as Snail, triggered at clear.
                var penchiHp = Mathf.RoundToInt(maxHp * (card.Value * 0.01f));
                hp = Mathf.Clamp(hp + penchiHp, 0, maxHp);
                gearBack.UpdateHp(hp, maxHp);
                cardActivator.ActivateCard(activeCards[CARD.Penchi]);
                break;
        }
    }

    public IEnumerator ActiveBoss(STORY_CATEGORY boss)
    {
        // Every boss except WAKGOOD waits half a second first, so WAKGOOD's skill shows as soon as
        // game over triggers it.
        if (boss != STORY_CATEGORY.WAKGOOD)
        {
            yield return StartCoroutine(Wait(0.5f));
        }
        bossSkill.SetupBossSkill(boss);
        bossSkill.gameObject.SetActive(true);
        bossSkill.ActiveSkill(IsExistCard(CARD.Wakcho));

        // With Wakcho held, Wakcho fires instead and none of the boss effects below apply.
        if (IsExistCard(CARD.Wakcho))
        {
            ActiveCard(CARD.Wakcho);
            yield return new WaitForSeconds(1);
        }
        else
        {
            switch (boss)
            {
                case STORY_CATEGORY.INE:
                    yield return StartCoroutine(Wait(1.2f));
                    cardSe.BossEffect(STORY_CATEGORY.INE);
                    yield return StartCoroutine(Wait(0.1f));
                    GearEffecter.Instance.GearShake();
                    yield return StartCoroutine(Wait(0.1f));
                    // Halves HP, rounding up: 7 becomes 4, and 1 stays 1.
                    hp = Mathf.CeilToInt(hp * 0.5f);
                    gearBack.UpdateHp(hp, maxHp);
                    StorySystemPopup.Instance2.Show("현재 체력 절반 감소!!");

                    yield return new WaitForSeconds(1.5f);
                    break;
                case STORY_CATEGORY.JINGBURGER:
                    yield return StartCoroutine(Wait(1f));
                    cardSe.BossEffect(STORY_CATEGORY.JINGBURGER);
                    yield return StartCoroutine(Wait(1.5f));
                    StorySystemPopup.Instance2.Show("모든 스킬 효과 제거!!");

                    // With the Bmw card, HP above the difficulty's base max is taken away but at
                    // least 1 remains: a max of 150, a base of 100 and hp 120 remove 50 to leave
                    // 70, while hp 40 loses 39 and keeps 1. The removed amount is returned at
                    // clear.
                    if (BundlePackage.story.GetHaveCard(CARD.Bmw) != null)
                    {
                        switch (BundlePackage.story.value.difficult)
                        {
                            case STORY_DIFFICULT.Easy:
                                removedHp = maxHp - StoryBundle.MAXHP_EASY;
                                break;
                            case STORY_DIFFICULT.Normal:
                                removedHp = maxHp - StoryBundle.MAXHP_NORMAL;
                                break;
                            case STORY_DIFFICULT.Hard:
                                removedHp = maxHp - StoryBundle.MAXHP_HARD;
                                break;
                            case STORY_DIFFICULT.Trials:
                                removedHp = maxHp - StoryBundle.MAXHP_PAIN;
                                break;
                            case STORY_DIFFICULT.Hell:
                                removedHp = maxHp - StoryBundle.MAXHP_HELL;
                                break;
                        }

                        if (removedHp >= hp)
                        {
                            removedHp = hp - 1;
                        }
                        hp = Mathf.Clamp(hp - removedHp, 1, 999);
                        gearBack.UpdateHp(hp, maxHp);
                    }

                    yield return new WaitForSeconds(1.5f);
                    break;
                case STORY_CATEGORY.LILPA:
                    yield return StartCoroutine(Wait(0.7f));
                    // The call with true starts the effect, and the later call without it ends it
                    // about eight seconds on.
                    cardSe.BossEffect(STORY_CATEGORY.LILPA, true);
                    yield return StartCoroutine(Wait(0.1f));
                    GearEffecter.Instance.GearShake();
                    yield return StartCoroutine(Wait(7.9f));
                    cardSe.BossEffect(STORY_CATEGORY.LILPA);
                    break;
                case STORY_CATEGORY.JURURU:
                    cardSe.BossEffect(STORY_CATEGORY.JURURU, true);
                    yield return StartCoroutine(Wait(8f));
                    cardSe.BossEffect(STORY_CATEGORY.JURURU);
                    break;
                case STORY_CATEGORY.GOSEGU:
                    // The current speed is saved for the restore paths before a random one is set;
                    // integer Random.Range excludes its top value, so Hell gives 2.0 to 2.9 and
                    // other difficulties 2.5 to 3.4.
                    beforeUserSpeed = BundlePackage.user.UserSpeed;
                    if (BundlePackage.story.value.difficult == STORY_DIFFICULT.Hell)
                    {
                        BundlePackage.user.UserSpeed = UnityEngine.Random.Range(20, 30) * 0.1f;
                    }
                    else
                    {
                        BundlePackage.user.UserSpeed = UnityEngine.Random.Range(25, 35) * 0.1f;
                    }

                    OnApplyChangeSpeed();
                    yield return StartCoroutine(Wait(0.7f));
                    cardSe.BossEffect(STORY_CATEGORY.GOSEGU);
                    yield return StartCoroutine(Wait(0.2f));
                    StorySystemPopup.Instance2.Show("노트의 속도가 줄어든다!!");

                    yield return new WaitForSeconds(1.5f);
                    break;
                case STORY_CATEGORY.VIICHAN:
                    // Lowers the judge rate by 30, which the popup reports as a 30 percent smaller
                    // judgement range.
                    Judgement.Instance.UpdateJudgeMillSecRate(-30);
                    yield return StartCoroutine(Wait(0.7f));
                    cardSe.BossEffect(STORY_CATEGORY.VIICHAN);
                    yield return StartCoroutine(Wait(0.2f));
                    StorySystemPopup.Instance2.Show("노트 판정 범위 30% 감소!!");

                    yield return new WaitForSeconds(1.5f);
                    break;
                case STORY_CATEGORY.WAKGOOD:
                    StorySystemPopup.Instance2.Show("형은 신이야!!");
                    break;
            }
        }
    }

    /// <summary>
    /// Counts down only while the game is not paused, so boss timings stop during a pause; a time
    /// of zero or less returns at once.
    /// </summary>
    public IEnumerator Wait(float waitTime)
    {
        while (waitTime > 0)
        {
            if (Generator.isPauseGame == false)
            {
                waitTime -= Time.deltaTime;
            }
            yield return null;
        }
    }

    protected override void Update()
    {
        base.Update();
        // Nothing fires until the music is set, or while the game is paused.
        if (music.isSetMusic == false ||
            music.isSetMusic == false || 
            Generator.isPauseGame == true)
        {
            return;
        }

        if (bossActiveSample != null && bossActiveSample.Count() > 0)
        {
            // At most one queued skill fires per frame, once the music reaches its sample.
            if (bossActiveSample[0].activeSample <= music.currentSample)
            {
                StartCoroutine(ActiveBoss(bossActiveSample[0].boss));
                bossActiveSample.RemoveAt(0);
            }
        }
    }

    public override void OnNoteHit(JUDGE judge, int combo)
    {
        if (isGameOver)
        {
            return;
        }

        // Each full hundred combo heals with Snail while HP is below max: combos 100, 200 and 300
        // qualify, but 150 does not.
        if (combo > 0 && combo % 100 == 0 && hp < maxHp)
        {
            ActiveCard(CARD.Snail);
        }
    }

    protected override void CheckGameOver()
    {
        // Runs only once HP has reached zero or below.
        if (hp > 0)
        {
            return;
        }
        // At level 15 below Hell this path never leads to a game over. The first time HP hits
        // zero, god mode turns on, Wakcho is dropped so it cannot cancel the skill, and WAKGOOD's
        // skill plays; later hits just return.
        if (BundlePackage.story.value.storyLevel == 15 &&
            BundlePackage.story.value.difficult < STORY_DIFFICULT.Hell)
        {
            if (isGodMode == false)
            {
                isGodMode = true;
                if (IsExistCard(CARD.Wakcho))
                {
                    activeCards.Remove(CARD.Wakcho);
                }
                StartCoroutine(ActiveBoss(STORY_CATEGORY.WAKGOOD));
            }
            return;
        }

        if (IsExistCard(CARD.Break))
        {
            // Break rescues with a chance equal to its value in percent: a value of 30 gives a 30
            // percent chance to refill HP to max.
            var card = BundlePackage.resourceBundle.GetCard(CARD.Break, activeCards[CARD.Break].level);

            if (UnityEngine.Random.value * 100 < card.Value)
            {
                ActiveCard(CARD.Break);
            }
        }

        // HP is checked again because Break may have just refilled it.
        if (hp <= 0)
        {
            BundlePackage.story.value.hp = hp;
            OnGameOver();
        }
    }

    public override void OnEndJudgement()
    {
        // Clear runs only once, and not after a game over.
        if (isGameOver || isGameClear)
        {
            return;
        }

        isGameClear = true;
        // HP taken by JINGBURGER comes back before the Penchi heal and before HP is saved.
        hp += removedHp;
        if (hp < maxHp)
        {
            ActiveCard(CARD.Penchi);
        }

        BundlePackage.story.value.hp = hp;

        // Wakcho and Subscribe are removed from the held cards after a clear.
        if (IsExistCard(CARD.Wakcho))
        {
            BundlePackage.story.RemoveHaveCard(activeCards[CARD.Wakcho]);
        }

        var subscribe = BundlePackage.story.GetHaveCard(CARD.Subscribe);
        if (subscribe != null)
        {
            BundlePackage.story.RemoveHaveCard(subscribe);
        }

        // Restores the speed that GOSEGU changed.
        if (beforeUserSpeed > 0)
        {
            BundlePackage.user.UserSpeed = beforeUserSpeed;
        }

        StartCoroutine(IEWaitEndMusic());
    }

    void OnApplicationQuit()
    {
        // Quitting also restores the saved speed, as OnDestroy does, so the random GOSEGU speed is
        // not left in the user settings.
        if (beforeUserSpeed > 0)
        {
            BundlePackage.user.UserSpeed = beforeUserSpeed;
        }

    }

    protected void OnDestroy()
    {
        base.OnDestroy();
        if (beforeUserSpeed > 0)
        {
            BundlePackage.user.UserSpeed = beforeUserSpeed;
        }
    }
}
