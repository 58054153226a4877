using UnityEngine;

/// <summary>
/// 타격음 재생 (옷장에서 고른 타격음, 씬이 바뀌어도 유지)
/// </summary>
public class DirectWav : Singleton<DirectWav>
{
    public static bool isMute;

    [SerializeField] private AudioSource source;
    [SerializeField] private AudioClip[] hitClips;

    private AudioClip current;

    protected void Start()
    {
        DontDestroyOnLoad(gameObject);
        ChangeCurrent();
    }

    /// <summary>
    /// 옷장에 장착된 타격음으로 변경 (랜덤이면 보유 중인 것 중 하나)
    /// </summary>
    public void ChangeCurrent()
    {
        if (BundlePackage.closet == null)
            return;
        var id = BundlePackage.closet.hitID;
        ChangeSE(id == HIT_ID.RANDOM ? BundlePackage.closet.GetRandomHaveHit() : id);
    }

    public void ChangeSE(HIT_ID id)
    {
        current = 0 <= (int)id && (int)id < hitClips.Length ? hitClips[(int)id] : null;
    }

    public void Play()
    {
        if (isMute || current == null)
            return;
        source.PlayOneShot(current);
    }
}
