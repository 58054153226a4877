/*
 * Plays boss-skill effects during story play and keeps their particles in step with game pause.
 * BossEffect routes a STORY_CATEGORY to one effect; categories without a case do nothing. Only the
 * LILPA and JURURU effects use isOn to start or end, while the others only start. OnPauseGame
 * records which of three particle systems were playing and pauses them, and OnUnpauseGame resumes
 * just those, so effects that had already stopped stay stopped.
 */
using UnityEngine;

public class StorySE : CardSe
{
    [Header("Boss")]
    [SerializeField]
    private ParticleSystem ineFx = null;
    [SerializeField]
    private GameObject burgerFx = null;
    [SerializeField]
    private LilpaSkill lilpaSkill = null;
    [SerializeField]
    private JururuBlind jururuBlind = null;
    [SerializeField]
    private ParticleSystem goseguFx = null;
    [SerializeField]
    private ParticleSystem viichanFx = null;


    /// <summary>
    /// Playing states captured at pause, read back on unpause.
    /// </summary>
    bool isPlayingIneFx = false;
    bool isPlayingGosegu = false;
    bool isPlayingViichanFx = false;

    protected override void OnPauseGame()
    {
        base.OnPauseGame();
        // States are read before Pause is called, so unpause restarts only systems that were
        // actually running.
        isPlayingIneFx = ineFx.isPlaying;
        isPlayingGosegu = goseguFx.isPlaying;
        isPlayingViichanFx = viichanFx.isPlaying;
        if (isPlayingIneFx)
        {
            ineFx.Pause();
        }
        if (isPlayingGosegu)
        {
            goseguFx.Pause();
        }
        if (isPlayingViichanFx)
        {
            viichanFx.Pause();
        }
    }

    protected override void OnUnpauseGame()
    {
        base.OnUnpauseGame();
        if (isPlayingIneFx)
        {
            ineFx.Play();
        }
        if (isPlayingGosegu)
        {
            goseguFx.Play();
        }
        if (isPlayingViichanFx)
        {
            viichanFx.Play();
        }
    }

    public override void BossEffect(STORY_CATEGORY member, bool isOn)
    {
        switch (member)
        {
            case STORY_CATEGORY.INE:
                IneEffect();
                break;
            case STORY_CATEGORY.JINGBURGER:
                BurgerEffect();
                break;
            case STORY_CATEGORY.LILPA:
                LilpaEffect(isOn);
                break;
            case STORY_CATEGORY.JURURU:
                JururuEffect(isOn);
                break;
            case STORY_CATEGORY.GOSEGU:
                GoseguEffect();
                break;
            case STORY_CATEGORY.VIICHAN:
                ViichanEffect();
                break;
        }
    }

    private void IneEffect()
    {
        // The object is activated before Play so the particle system can run.
        ineFx.gameObject.SetActive(true);
        ineFx.Play();
        PlaySE("IneBoss");
    }

    private void BurgerEffect()
    {
        burgerFx.SetActive(true);
    }

    private void LilpaEffect(bool isOn)
    {
        // Activated in both branches so the start or end call reaches an active component.
        lilpaSkill.gameObject.SetActive(true);
        if (isOn)
        {
            lilpaSkill.StartLilpa();
        }
        else
        {
            lilpaSkill.EndLilpa();
        }
    }

    private void JururuEffect(bool isOn)
    {
        // Same pattern as LilpaEffect: activate, then start or end the blind.
        jururuBlind.gameObject.SetActive(true);
        if (isOn)
        {
            jururuBlind.StartBlind();
        }
        else
        {
            jururuBlind.EndBlind();
        }
    }

    private void GoseguEffect()
    {
        goseguFx.gameObject.SetActive(true);
        goseguFx.Play();
    }

    private void ViichanEffect()
    {
        viichanFx.gameObject.SetActive(true);
        viichanFx.Play();
    }
}
