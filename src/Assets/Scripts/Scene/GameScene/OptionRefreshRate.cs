/*
 * Option row that steps the refresh-rate setting. The left arrow passes true to ChangeRefreshRate
 * and the right arrow passes false. The slide sound plays, and every rate text is rewritten as "N
 * hz", only when the setting reports that the value changed. Init fills the texts with the current
 * rate.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class OptionRefreshRate : UIButton
{
    [Header("Refresh Rate")]
    [SerializeField]
    private TMP_Text[] rateTexts;

    public override void Init()
    {
        UpdateRate();
    }
    
    private void UpdateRate()
    {
        foreach (var text in rateTexts)
            text.text = string.Format("{0} hz", BundlePackage.setting.GetRefreshRate());    
    }
    
    protected override UIButton OnArrowLeft()
    {
        if (BundlePackage.setting.ChangeRefreshRate(true)) 
        {
            AudioManager.Instance.PlaySe(AudioManager.SE.SlideMove);
            UpdateRate();
        }
        return this;
    }

    protected override UIButton OnArrowRight()
    {
        if(BundlePackage.setting.ChangeRefreshRate(false))
        {
            AudioManager.Instance.PlaySe(AudioManager.SE.SlideMove);
            UpdateRate();
        }
        return this;
    }
}
