/*
 * Drives one skill effect made of an animation clip, a particle system and a sound. PlayFx and
 * PlayAudio start the effect and the sound separately. The note generator's pause events freeze
 * the clip, pause whichever of the effect and sound were running, and resume only those on
 * unpause.
 */
using UnityEngine;

public class BurgerSkill : MonoBehaviour
{
    [SerializeField] private ParticleSystem fx;
    [SerializeField] private Animation anim;
    [SerializeField] private AudioSource audioSource;

    private bool isPlayingFx;
    private bool isPlayingAudio;

    // Start is called before the first frame update
    void Start()
    {
        NoteGenerator.Instance.onPauseGame += OnPauseGame;
        NoteGenerator.Instance.onUnpauseGame += OnUnpauseGame;
    }

    private void OnPauseGame()
    {
        anim["JingburgerSkill"].speed = 0;
        isPlayingFx = fx.isPlaying;
        isPlayingAudio = audioSource.isPlaying;

        if(isPlayingFx) fx.Pause();
        if(isPlayingAudio) audioSource.Pause();
    }

    private void OnUnpauseGame()
    {
        anim["JingburgerSkill"].speed = 1;
        if(isPlayingFx) fx.Play();
        if(isPlayingAudio) audioSource.Play();
    }

    public void PlayFx()
    {
        fx.gameObject.SetActive(true);
        fx.Play();
    }

    public void PlayAudio()
    {
        audioSource.Play();
        // OnPauseGame overwrites this flag with the live state, so the value set here only matters
        // for an unpause that arrives without a pause before it.
        isPlayingAudio = true;
    }
}
