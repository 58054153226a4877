/*
 * Holds the shared audio and video playback state for a chart, along with the timing and height
 * conversions that notes use to place themselves. InitMusic must supply the players before
 * SetupMusic runs. SetupMusic loads a bundle, derives bar, beat and 64th durations from bpm and
 * meter, and recomputes heights through CalculateSize. Play, pause, stop and slider calls drive
 * both players together and raise events, which ClearMusic drops along with the sheet. Timing
 * reads subtract the start delay, so they run negative during the pre-roll.
 */
using System;
using UnityEngine;
using UnityEngine.Video;

public class Music : ScriptableObject
{
    public event Action onPlayMusic;
    public event Action onPauseMusic;
    public event Action onStopMusic;

    public readonly static float FIXED_BAR_WIDTH = 500;
    public readonly static float FIXED_BAR_HEIGHT = 1280;
    public readonly static float FIXED_BEAT_HEIGHT = FIXED_BAR_HEIGHT / 4;
    public readonly static int MUSIC_DELAY_SAMPLE = 3748;

    public bool isSetMusic { get; private set; }
    public AudioSource audio;
    public VideoPlayer video;
    public MusicSheet sheet { get; private set; }

    private static Music instance;
    /// <summary>
    /// Lazily creates a single in-memory instance on first access rather than loading one from an
    /// asset.
    /// </summary>
    public static Music Instance
    {
        get
        {
            if(instance == null)
            {
                instance = ScriptableObject.CreateInstance<Music>();
            }
            return instance;
        }
    }

    public int bpm;
    public int beatMeter;
    public int keyCount;
    public double offsetMillSec;

    public double maxTime;
    public double barPerSec;
    public double beatPerSec;
    public double notePerSec;
    public double barPerMilliSec;
    public double beatPerMilliSec;
    public double notePerMilliSec;

    public float startDelayTime;

    #region Music
    public bool isPlaying
    {
        get { return audio.isPlaying; }
    }
    public double currentSec
    {
        get { return audio.time - startDelayTime; }
    }
    public double endMilliSec
    {
        get { return audio.clip.length * 1000d; }
    }
    #endregion

    #region Sample
    public int currentSample
    {
        // Converts the delay seconds and the user sync milliseconds to samples at 44100 per
        // second, then subtracts them along with a fixed sample offset; for example, 2.2 s of
        // delay removes 97020 samples.
        get { return audio.timeSamples - (int)(startDelayTime * 44100) - MUSIC_DELAY_SAMPLE - (int)(User.SyncMilliSec * 44100d / 1000d); }
    }
    public int maxSample
    {
        get { return audio.clip.samples; }
    }
    #endregion

    #region Screen
    public static float SCREEN_RATIO { get; private set; }
    public static float BAR_HEIGHT { get; private set; }
    public static float BEAT_HEIGHT { get; private set; }
    #endregion

    public void InitMusic(AudioSource audio, VideoPlayer video)
    {
        this.audio = audio;
        this.video = video;
    }

    public void SetupMusic(MusicBundle bundle)
    {
        sheet = bundle.sheet;
        if (audio != null)
        {
            audio.clip = bundle.audioClip;
        }

        bpm = bundle.info.bpm;
        keyCount = (int)sheet.key + 4;
        beatMeter = (int)bundle.info.beatMeter + 3;

        maxTime = bundle.audioClip.length;

        // Although named per-second, these values are durations: with bpm 120 and a meter of 4, a
        // bar lasts 4 / 2 = 2 s, a beat lasts 0.5 s (500 ms), and a 64th of a bar lasts 0.03125 s.
        barPerSec = beatMeter / (bpm / (double)60);
        barPerMilliSec = barPerSec * 1000;
        beatPerSec = barPerSec / beatMeter;
        beatPerMilliSec = barPerMilliSec / beatMeter;
        notePerSec = barPerSec / 64;
        notePerMilliSec = barPerMilliSec / 64;

        // Must run after bpm and beatMeter are assigned, because the heights derive from both.
        CalculateSize();

        if (bundle is PlayMusicBundle)
        {
            PlayMusicBundle playMusicBundle = bundle as PlayMusicBundle;
            video.url = playMusicBundle.videoUrl;
            video.time = 0;
            video.Prepare();
        }

        isSetMusic = true;
    }

    public void ClearMusic()
    {
        if(video != null)
        {
            video.url = string.Empty;
        }

        if(audio != null)
        {
            audio.clip = null;
        }

        onPlayMusic = null;
        onPauseMusic = null;
        onStopMusic = null;

        sheet = null;
        isSetMusic = false;
    }

    /// <summary>
    /// Acts as a toggle. Once playback has advanced, a playing track is paused and a paused one
    /// resumes; at sample 0, both players start fresh.
    /// </summary>
    public void OnPlayMusic()
    {
        if (audio.timeSamples > 0)
        {
            if (audio.isPlaying)
            {
                OnPauseMusic();
            }
            else
            {
                video.Play();
                if (audio.time <= 0)
                {
                    audio.Play();
                }
                else
                {
                    audio.UnPause();
                }
                isPlayingSelf = true;
                if (onPlayMusic != null)
                    onPlayMusic();
            }
        }
        else
        {
            video.Play();
            audio.Play();
            isPlayingSelf = true;
            if (onPlayMusic != null)
                onPlayMusic();
        }
    }

    public void OnPauseMusic()
    {
        video.Pause();
        audio.Pause();
        isPlayingSelf = false;
        if (onPauseMusic != null)
            onPauseMusic();
    }

    public void OnStopMusic()
    {
        video.time = 0;
        audio.time = 0;
        video.Pause();
        audio.Stop();
        isPlayingSelf = false;
        if (onStopMusic != null)
            onStopMusic();
    }

    public void OnChangeMusicSlide(float value)
    {
        if (!isSetMusic) return;
        // The value is a 0–1 fraction of the clip length; for example, 0.5 of 120 s puts the audio
        // at 60 s and the video 0.2 s ahead at 60.2 s.
        video.time = (float)(maxTime * value) + 0.2f;
        audio.time = (float)(maxTime * value);
    }

    public bool isPlayingSelf { get; private set; }

    public void CalculateSize()
    {
        SCREEN_RATIO = Screen.height / 1080f;
        // With bpm 120 and speed 1, a beat is 1280 × 0.5 / 4 = 160 units tall and a 4-beat bar is
        // 640; a higher user speed stretches both.
        BEAT_HEIGHT = (float)(FIXED_BAR_HEIGHT * (60d / bpm * BundlePackage.user.UserSpeed) / 4);
        BAR_HEIGHT = BEAT_HEIGHT * beatMeter;
    }

    public double HeightToMilliSec(float height)
    {
        return height * beatPerMilliSec / BEAT_HEIGHT;
    }

    public float MilliSecToHeight(double milliSec)
    {
        // Divides milliseconds by the beat length and multiplies by the beat height; for example,
        // 1000 ms at 500 ms and 160 units per beat gives 320. HeightToMilliSec is the exact
        // inverse.
        return (float)(milliSec / beatPerMilliSec * BEAT_HEIGHT);
    }
}
