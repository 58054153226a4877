/*
 * Gear background visuals: HP bar, brightness overlay, character image, judge bar and break
 * effect. Setup resets the position, hides the break effect and reapplies brightness and the
 * character flip. It also sets the judge-bar sprite for the chosen skin, with RANDOM resolved
 * first. SetupButtons binds gear toggles to judge lines by index. IndexToLocalX gives lane
 * centres.
 */
using UnityEngine;
using UnityEngine.UI;

public class GearBack : Singleton<GearBack>
{
    [SerializeField]
    private Image hpImage;
    [SerializeField]
    private Image brightnessImage;
    [SerializeField]
    private Image characterImage;
    [SerializeField]
    private GameObject breakEffect;

    [Header("Color")]
    [SerializeField]
    private Color safeColor;
    [SerializeField]
    private Color warningColor;
    [SerializeField]
    private Color dangerColor;

    [Header("judgeLine")]
    [SerializeField]
    private Image judgeBar;
    [SerializeField]
    private JudgeLine[] judgeLines;

    /// <summary>
    /// When true, the character image is never mirrored.
    /// </summary>
    private bool isShowingBack;

    public JudgeLine[] GetJudgeLines()
    {
        return judgeLines;
    }

    public void Setup(bool isShowingBack = false)
    {
        this.isShowingBack = isShowingBack;

        transform.localPosition = Vector3.zero;
        breakEffect.SetActive(false);

        OnUpdateGearBrightness();
        OnUpdateCharacter();

        SKIN_ID skinID = BundlePackage.closet.skinID == SKIN_ID.RANDOM ? Closet.randomSkinID : BundlePackage.closet.skinID;
        OnUpdateJudgeBar(skinID);
    }

    public void OnUpdateGearBrightness()
    {
        // Brightness 10 gives alpha 0 (no dimming), 0 gives alpha 1 (black), and 7 gives 0.3.
        brightnessImage.color = new Color(0, 0, 0, (10 - BundlePackage.setting.GearBrightness) / 10f);
    }

    public void OnUpdateCharacter()
    {
        characterImage.enabled = BundlePackage.closet.isShowCharacterImage;
        RectTransform rec = characterImage.GetComponent<RectTransform>();

        int position = BundlePackage.setting.GetGearPosition(out float _);

        if (isShowingBack)
        {
            rec.FlipLocalX(false);
            return;
        }

        // Mirrored only at gear position 2.
        rec.FlipLocalX(position == 2);
    }

    public void OnUpdateJudgeBar(SKIN_ID id)
    {
        bool isUseCircle = BundlePackage.closet.isCircleNote;
        var bundle = BundlePackage.resourceBundle.GetGearBundle(id);
        judgeBar.sprite = isUseCircle ? bundle.judgeBarCircle : bundle.judgeBarNormal;

        var rec = judgeBar.GetComponent<RectTransform>();
        // The height is 100 for circle notes and 150 otherwise.
        rec.sizeDelta = new Vector2(rec.sizeDelta.x, isUseCircle ? 100 : 150);
    }

    public void SetupButtons(Toggle[] buttons)
    {
        // Each toggle goes to the judge line at the same index and starts released. More buttons
        // than judge lines would index past the array.
        for(int i = 0; i < buttons.Length; i++)
        {
            judgeLines[i].SetButton(buttons[i]);
            judgeLines[i].Press(false);
        }
    }

    public void UpdateHp(float hp, float maxHp)
    {
        float value = hp / maxHp;
        hpImage.fillAmount = value;

        // For example, 50/100 = 0.5 is above 0.3 and at most 0.7, so the bar takes the warning
        // colour.
        if (value <= 0.3f)
        {
            hpImage.color = dangerColor;
            return;
        }

        if (value <= 0.7f)
        {
            hpImage.color = warningColor;
            return;
        }

        hpImage.color = safeColor;
    }

    public static float IndexToLocalX(int index)
    {
        float sizeX = 125;
        var initX = sizeX / 2 + sizeX * index;
        // Lanes are 125 wide and centred on 0: lane 0 is at -187.5, lane 1 at -62.5 and lane 3 at
        // 187.5. Lanes 0–3 span -250 to 250.
        return initX - 250;
    }

    public void PlayBreakEffect()
    {
        breakEffect.SetActive(true);
    }
}
