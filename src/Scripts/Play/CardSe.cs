/*
 * Card-side sound and visual effects. Start subscribes to NoteGenerator's pause and unpause
 * events. A pause remembers whether the shield particles were playing and pauses them, and an
 * unpause resumes them only in that case. PlaySE spawns a SeEffect for the clip with the given
 * name, and the break and boss effects are virtual hooks.
 */
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;

public class CardSe : MonoBehaviour
{
    [SerializeField]
    private SeEffect seEffect;
    [SerializeField]
    private ParticleSystem shieldFx;
    [SerializeField]
    private AudioClip[] clips;

    private bool isPlayingShieldFx;

    protected void Start()
    {
        NoteGenerator.Instance.onPauseGame += OnPauseGame;
        NoteGenerator.Instance.onUnpauseGame += OnUnpauseGame;
    }

    protected virtual void OnPauseGame()
    {
        // Without this flag, unpausing would start a shield effect that was not running.
        isPlayingShieldFx = shieldFx.isPlaying;
        if(isPlayingShieldFx) 
            shieldFx.Pause();
    }

    protected virtual void OnUnpauseGame()
    {
        if(isPlayingShieldFx) 
            shieldFx.Play();
    }

    public void PlaySE(string name)
    {
        for (int i = 0; i < clips.Length; i++)
        {
            // The first clip with a matching name is used. An unknown name plays nothing.
            if (clips[i].name == name)
            {
                Instantiate(seEffect).SetSE(clips[i], 0.8f);
                return;
            }
        }
    }

    public void ShieldEffect()
    {
        shieldFx.gameObject.SetActive(true);
        shieldFx.Play();
    }

    public virtual void BreakEffect()
    {
        Singleton<GearBack>.Instance.PlayBreakEffect();
    }

    public virtual void BossEffect(STORY_CATEGORY member, bool isOn = false)
    {

    }
}
