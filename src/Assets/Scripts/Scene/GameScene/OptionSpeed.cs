/*
 * Shows the user speed every frame, and dims the panel to 0.6 alpha when it is switched off.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class OptionSpeed : Singleton<OptionSpeed>
{
    [SerializeField]
    private CanvasGroup group;
    [SerializeField]
    private TMP_Text speedText;

    private void Update()
    {
        // The "#.0" format drops a leading zero, so 0.5 shows as ".5" while 1.5 shows "1.5".
        speedText.text = BundlePackage.user.UserSpeed.ToString("#.0");
    }
    
    public void OnSwitchActive(bool isOn)
    {
        group.alpha = isOn ? 1 : 0.6f;
    }
}
