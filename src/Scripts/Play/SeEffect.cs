using UnityEngine;

/// <summary>
/// 한 번 울리고 사라지는 효과음 오브젝트
/// 프리팹에 소리가 들어있으면 생성과 동시에 재생, SetSE 로 다른 소리를 줄 수도 있음
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class SeEffect : MonoBehaviour
{
    protected AudioSource source;

    protected void Awake()
    {
        source = GetComponent<AudioSource>();

        // Covers a prefab that has a clip but does not play it on awake.
        if (source.clip != null && !source.isPlaying)
            source.Play();
    }

    public virtual void SetSE(AudioClip clip, float volumn)
    {
        source.clip = clip;
        source.volume = volumn;
        source.Play();
    }

    private void Update()
    {
        // With no clip and no SetSE before the first Update, the object is destroyed at once.
        if (!source.isPlaying)
            Destroy(gameObject);
    }
}
