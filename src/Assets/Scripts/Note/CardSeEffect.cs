/*
 * A sound-effect object that destroys itself once its clip has finished and that pauses and
 * resumes with the game. SetSE subscribes to the note generator's pause events, and Update
 * unsubscribes them before destroying the object.
 */
using UnityEngine;

public class CardSeEffect : SeEffect 
{
    private bool isPlayingAudio;

    private void Update()
    {
        // Checking isPlayingAudio keeps a paused source, which reports not playing, from being
        // destroyed during the pause.
        if(!source.isPlaying && !isPlayingAudio)
        {
            NoteGenerator.Instance.onPauseGame -= OnPauseGame;
            NoteGenerator.Instance.onUnpauseGame -= OnUnpauseGame;
            
            Destroy(gameObject);
        }
    }

    public override void SetSE(AudioClip clip, float volumn)
    {
        base.SetSE(clip, volumn);

        NoteGenerator.Instance.onPauseGame += OnPauseGame;
        NoteGenerator.Instance.onUnpauseGame += OnUnpauseGame;
    }

    private void OnPauseGame()
    {
        isPlayingAudio = source.isPlaying;

        if(isPlayingAudio) source.Pause();
    }

    private void OnUnpauseGame()
    {
        if(isPlayingAudio) source.Play();
        // The flag is cleared after resuming so that the object can be destroyed once the clip
        // ends.
        isPlayingAudio = false;
    }
}
