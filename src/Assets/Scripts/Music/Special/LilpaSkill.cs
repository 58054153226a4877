/*
 * Runs a noise effect. StartLilpa starts three particle systems and a white-noise sound, sets
 * DirectWav.isMute, and over half a second fades the music down while the noise rises to volume
 * 0.5. EndLilpa clears the mute flag and runs the reverse fade. Both fades cache Music.Instance
 * first and hold their progress while Generator.isPauseGame is set. Separately, the note
 * generator's pause events pause whichever particle systems and noise are playing and resume only
 * those.
 */
using System.Collections;
using UnityEngine;

public class LilpaSkill : MonoBehaviour
{
    [SerializeField] private AudioSource whiteNoice;
    [SerializeField] private ParticleSystem lilpaFx;
    [SerializeField] private ParticleSystem bloodLeftFx;
    [SerializeField] private ParticleSystem bloodRightFx;

    /// <summary>
    /// Set by StartLilpa and EndLilpa before their fades start, since each fade writes this
    /// object's audio volume every frame.
    /// </summary>
    private Music music;
    private bool isPlayingLilpaFx;
    private bool isPlayingBloodLeft;
    private bool isPlayingBloodRight;
    private bool isPlayingAudio;

    // Start is called before the first frame update
    void Start()
    {
        NoteGenerator.Instance.onPauseGame += OnPauseGame;
        NoteGenerator.Instance.onUnpauseGame += OnUnpauseGame;
    }

    private void OnPauseGame()
    {
        isPlayingLilpaFx = lilpaFx.isPlaying;
        if(isPlayingLilpaFx) lilpaFx.Pause();
        isPlayingBloodLeft = bloodLeftFx.isPlaying;
        if(isPlayingBloodLeft) bloodLeftFx.Pause();
        isPlayingBloodRight = bloodRightFx.isPlaying;
        if(isPlayingBloodRight) bloodRightFx.Pause();
        isPlayingAudio = whiteNoice.isPlaying;
        if(isPlayingAudio) whiteNoice.Pause();
    }

    private void OnUnpauseGame()
    {
        if(isPlayingLilpaFx) lilpaFx.Play();
        if(isPlayingBloodLeft) bloodLeftFx.Play();
        if(isPlayingBloodRight) bloodRightFx.Play();
        if(isPlayingAudio) whiteNoice.Play();
    }

    public void StartLilpa()
    {
        // The coroutine runs up to its first yield at once and can touch music.audio in that step,
        // so this assignment must come first.
        music = Music.Instance;

        lilpaFx.gameObject.SetActive(true);
        lilpaFx.Play();

        bloodLeftFx.gameObject.SetActive(true);
        bloodLeftFx.Play();
        bloodRightFx.gameObject.SetActive(true);
        bloodRightFx.Play();

        whiteNoice.Play();

        StartCoroutine(FadeOut());
    }

    public void EndLilpa()
    {
        music = Music.Instance;

        StartCoroutine(FadeIn());
    }

    private IEnumerator FadeIn()
    {
        // Here the music fades back in over 0.5 s, rising from volume 0 to 1 while the noise falls
        // from 0.5 to 0. Halfway through, at fadeTime 0.25, the music is at 0.5 and the noise at
        // 0.25.
        DirectWav.isMute = false;
        float fadeTime = 0;
        float maxFadeTime = 0.5f;
        float maxVolume = 0.5f;
        while(fadeTime < maxFadeTime)
        {
            if(!Generator.isPauseGame)
            {
                fadeTime = Mathf.Clamp(fadeTime + Time.deltaTime, 0, maxFadeTime);
                whiteNoice.volume = ((maxFadeTime - fadeTime) / maxFadeTime) * maxVolume;
                music.audio.volume = fadeTime / maxFadeTime;
            }
            yield return null;
        }
    }

    private IEnumerator FadeOut()
    {
        DirectWav.isMute = true;
        float fadeTime = 0.5f;
        float maxFadeTime = 0.5f;
        float maxVolume = 0.5f;
        while(fadeTime > 0)
        {
            if(!Generator.isPauseGame)
            {
                // Only the lower bound of this clamp matters, because fadeTime starts at 0.5 and
                // only decreases. At 0 the music ends at volume 0 and the noise at 0.5.
                fadeTime = Mathf.Clamp(fadeTime - Time.deltaTime, 0, 2);
                whiteNoice.volume = ((maxFadeTime - fadeTime) / maxFadeTime) * maxVolume;
                music.audio.volume = fadeTime / maxFadeTime;
            }
            yield return null;
        }
    }
}
