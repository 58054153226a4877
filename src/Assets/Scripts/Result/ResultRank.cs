/*
 * Shows the final rank as two sprites and a text label. Show fills them and plays the appear
 * animation. OnEndAppear, called when that animation ends, switches to the looping clip and starts
 * the extra effect for Kagae.
 */
using TMPro;

using UnityEngine;
using UnityEngine.UI;

public class ResultRank : MonoBehaviour
{
    [SerializeField] private Animation anim;
    [SerializeField] private Animation kageEffectAnim;
    [SerializeField] private CanvasGroup group;

    [SerializeField] private Image rankUpImage;
    [SerializeField] private Image rankDownImage;
    [SerializeField] private TMP_Text rankText;
    
    [System.Serializable]
    private struct RankImage { public RANK rank; public Sprite downSprite; public Sprite upSprite; }
    [SerializeField] private RankImage[] rankImages;

    /// <summary>
    /// Holds the rank as it was passed to Show, before None is mapped to Noob, so OnEndAppear
    /// compares against the original value.
    /// </summary>
    private RANK rank;
    private readonly string[] rankKorea = new string[] { "눕", "계륵", "프로", "국밥", "해커", "리카게" };

    // Start is called before the first frame update
    void Start()
    {
        // The group stays invisible until Show sets its alpha to 1.
        group.alpha = 0;

        kageEffectAnim.gameObject.SetActive(false);
    }

    /// <summary>
    /// 애니메이션 플레이
    /// 자식 컴포넌트의 eventAction 플레이로 실행됨
    /// </summary>
    public void Show(RANK rank)
    {
        this.rank = rank;
        // None is displayed as Noob. The sprites and the label are looked up by enum value, so
        // rankImages and the six-entry rankKorea array must follow RANK's order.
        if(rank == RANK.None) rank = RANK.Noob;

        rankUpImage.sprite = rankImages[(int)rank].upSprite;
        rankDownImage.sprite = rankImages[(int)rank].downSprite;

        rankText.text = rankKorea[(int)rank];

        group.alpha = 1.0f;

        anim.Play();
    }

    public void OnEndAppear()
    {
        anim.Play("Rank_Loop");

        if(rank == RANK.Kagae)
        {
            kageEffectAnim.gameObject.SetActive(true);
            kageEffectAnim.Play();
        }
    }
}
