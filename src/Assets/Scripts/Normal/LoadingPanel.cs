/*
 * Fills the loading screen from the selected song bundle (album art, title, artist, level and a
 * mode icon) and shows load progress on a slider with a percent label.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class LoadingPanel : MonoBehaviour
{
    #region Inspector
    [Header("Loading")]
    [SerializeField] private Image backgroundImage = null;
    [SerializeField] private TMP_Text titleText = null;
    [SerializeField] private TMP_Text artistText = null;
    [SerializeField] private TMP_Text processText = null;
    [SerializeField] private Slider slider = null;

    [Header("Level")]
    [SerializeField] private Image normalLevelIcon = null;
    [SerializeField] private Image minsuLevelIcon = null;
    [SerializeField] private TMP_Text levelText = null;

    [Header("Mode Icon")]
    [SerializeField] private LevelPanel levelPanel = null;
    [SerializeField] private GameObject[] modePanels = null;
    #endregion

    public void Setup()
    {
        var bundle = BundlePackage.user.selectedBundle;
        backgroundImage.sprite = bundle.album;
        titleText.text = bundle.info.title;
        artistText.text = bundle.info.artist;

        levelPanel.Setup(bundle.sheet.level);

        // PLUS mode uses the second group of four panels. For example, a sheet mode with value 1
        // shows panel 1, or panel 5 under PLUS.
        var modeIndex = (int)BundlePackage.user.selectedBundle.sheet.mode + (BundlePackage.closet.gameMode == GAMEMODE.PLUS ? 4 : 0);
        for (int i = 0; i < modePanels.Length; i++)
            modePanels[i].SetActive(i == modeIndex);
    }

    public void ActiveBackground()
    {
        backgroundImage.gameObject.SetActive(true);
    }

    public void UpdateSlider(float value)
    {
        slider.value = value;
        // Takes a value from 0 to 1. For example, 0.456 is shown as 46%.
        processText.text = $"{Mathf.RoundToInt(value * 100)}%";
    }
}
