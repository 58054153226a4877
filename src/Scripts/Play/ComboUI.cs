/*
 * Shows the combo count and the accuracy rate. OnCombo sets the count, restarts its animation and
 * keeps it visible for 1.5 s. The coroutine counts that time down on unpaused frames and hides the
 * combo at 0, so pausing freezes the countdown. The rate texts appear only when closet exists and
 * isShowRate is set.
 */
using System.Collections;
using TMPro;
using UnityEngine;

public class ComboUI : Singleton<ComboUI>
{
    [SerializeField]
    private Animation anim;

    [SerializeField]
    private TMP_Text comboTitle;
    [SerializeField]
    private TMP_Text comboText;
    [SerializeField]
    private TMP_Text rateTitle;
    [SerializeField]
    private TMP_Text rateText;

    private float showTime;
    private const string RATE_FORMAT = "F2";

    private void Start()
    {
        // The null check lets the scene run without a closet. In that case the rate stays hidden.
        rateTitle.enabled = BundlePackage.closet != null && BundlePackage.closet.isShowRate;
        rateText.enabled = BundlePackage.closet != null && BundlePackage.closet.isShowRate;

        OnRate(0);

        StartCoroutine(IEUpdate());
    }

    private IEnumerator IEUpdate()
    {
        while(true)
        {
            if (!Generator.isPauseGame)
            {
                showTime = Mathf.Clamp(showTime - Time.deltaTime, 0, 10);
                comboTitle.enabled = showTime > 0;
                comboText.enabled = showTime > 0;
            }
            yield return null;
        }
    }

    public void OnCombo(int combo)
    {
        comboTitle.enabled = combo > 0;
        comboText.enabled = combo > 0;

        comboText.text = combo.ToString();
        anim.Stop();
        anim.Play();
        // A combo of 0 hides the text at once, because showTime is set to 0.
        showTime = combo > 0 ? 1.5f : 0;
    }

    public void OnRate(float rate)
    {
        // Two decimals, so 98.456 shows as "98.46%".
        rateText.text = rate.ToString(RATE_FORMAT) + "%";
    }

}
