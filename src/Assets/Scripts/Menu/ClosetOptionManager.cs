/*
 * One closet option row. The left and right arrows step the option stored in the closet data, and
 * the row redraws its text and arrows from it. Each arrow is shown only when a step that way is
 * possible. Changing the circle-note or character option also refreshes the gear preview.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// 옷장의 플레이 옵션 줄 (모드, 패턴, 레이트, 원형 노트, 캐릭터) : 좌우로 값을 바꿈
/// </summary>
public class ClosetOptionManager : UIButton
{
    [Header("Content")]
    [SerializeField] private CLOSET_OPTION type;
    [SerializeField] private GameObject cursorPanel = null;
    [SerializeField] private Image leftArrow = null;
    [SerializeField] private Image rightArrow = null;
    [SerializeField] private TMP_Text optionText = null;
    [SerializeField] private GearPreview preview = null;

    public override void Init()
    {
        UpdateContent();
    }

    public override void OnSelect()
    {
        // Marks this row as the current selection before showing the cursor.
        UIButton.selectedButton = this;
        cursorPanel.SetActive(true);

        UpdateContent();
    }

    public override void OnDeselect()
    {
        cursorPanel.SetActive(false);

        leftArrow.enabled = false;
        rightArrow.enabled = false;
    }

    protected override UIButton OnArrowLeft()
    {
        OnChangeOption(true);
        return this;
    }

    protected override UIButton OnArrowRight()
    {
        OnChangeOption(false);
        return this;
    }

    private void OnChangeOption(bool isLeft)
    {
        // When the closet reports no change, such as at the end of the range, there is no sound
        // and no redraw.
        if (!BundlePackage.closet.ChangeOption(type, isLeft))
            return;

        // Plays SlideOn or SlideOff depending on the inherited isSlideAudio flag.
        AudioManager.Instance.PlaySe(isSlideAudio ? AudioManager.SE.SlideOn : AudioManager.SE.SlideOff);
        UpdateContent();

        // Only these two options change what the preview shows, so the other options skip the
        // refresh.
        switch (type)
        {
            case CLOSET_OPTION.CIRCLE_NOTE:
                preview.OnUpdateCircleNote();
                break;
            case CLOSET_OPTION.CHARACTER:
                preview.OnUpdateCharacterShowCloset();
                break;
        }
    }

    private void UpdateContent()
    {
        // The closet returns the display text and reports whether a further step left or right
        // exists; each arrow image is enabled to match.
        optionText.text = BundlePackage.closet.GetClosetContent(type, out var isLeft, out var isRight);
        leftArrow.enabled = isLeft;
        rightArrow.enabled = isRight;
    }
}
