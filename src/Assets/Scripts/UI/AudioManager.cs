/*
 * Plays sound effects and voice lines on two separate AudioSources. Sound effects are indexed by
 * the SE enum into seClips. By default, the same effect replayed within 0.1 s is dropped. A new
 * voice line cuts off the one before it.
 */
using UnityEngine;

/// <summary>
/// 효과음과 보이스 재생 (씬이 바뀌어도 유지)
/// </summary>
public class AudioManager : Singleton<AudioManager>
{
    public enum SE
    {
        Block, Card, CloseDoor, CloseOption, ConfirmButton, Favority, InputArrow, Jenihun,
        Locked, OpenDoor, OpenOption, PlayMusic, SlideMove, SlideOff, SlideOn, UnFavority,
    }

    // 잠금 재생 시 같은 효과음을 다시 내지 않는 시간
    private const float LOCK_TIME = 0.1f;

    [SerializeField] private AudioSource seSource;
    [SerializeField] private AudioSource voiceSource;
    [SerializeField] private AudioClip[] seClips;

    /// <summary>
    /// Holds one timestamp per SE member, 16 in all, indexed by the enum value.
    /// </summary>
    private readonly float[] lastPlayTime = new float[System.Enum.GetValues(typeof(SE)).Length];

    protected void Start()
    {
        DontDestroyOnLoad(gameObject);
        for (int i = 0; i < lastPlayTime.Length; i++)
            lastPlayTime[i] = float.MinValue;
    }

    public void PlaySe(SE se, bool isLock = true)
    {
        // With the lock on, the same effect played at t = 1.00 s and again at t = 1.05 s is
        // dropped the second time. The timestamp is updated only when the sound is let through.
        if (isLock && Time.time - lastPlayTime[(int)se] < LOCK_TIME)
            return;

        lastPlayTime[(int)se] = Time.time;
        // An effect whose index has no clip updates its timestamp but plays nothing.
        if ((int)se < seClips.Length)
            seSource.PlayOneShot(seClips[(int)se]);
    }

    public void PlaySe(AudioClip clip, float volume)
    {
        if (clip != null)
            seSource.PlayOneShot(clip, volume);
    }

    public void PlayVoice(AudioClip clip)
    {
        if (clip == null)
            return;
        voiceSource.Stop();
        voiceSource.clip = clip;
        voiceSource.Play();
    }

    public void SwitchMute(bool isMute)
    {
        BundlePackage.setting.SwitchMute(isMute);
    }
}
