/*
 * Fills the result screen's music panel from a bundle: album art, title, artist, an equip mark and
 * a single highlighted mode panel.
 */
using TMPro;

using UnityEngine;
using UnityEngine.UI;

public class ResultMusicInfo : MonoBehaviour
{
    [SerializeField] private GameObject panel;
    [SerializeField] private Image albumImage;
    [SerializeField] private Image equipMarkImage;
    [SerializeField] private TMP_Text titleText;
    [SerializeField] private TMP_Text artistText;

    [SerializeField] private GameObject[] modePanels;

    // Start is called before the first frame update
    void Start()
    {
        panel.SetActive(false);
    }

    public void Setup(MusicBundle bundle)
    {
        albumImage.sprite = bundle.album;
        titleText.text = bundle.info.title;
        artistText.text = bundle.info.artist;
        // The equip mark checks the selected bundle's sheet mode, not the mode of the bundle
        // passed in.
        equipMarkImage.gameObject.SetActive(BundlePackage.closet.IsEquipMode(BundlePackage.user.selectedBundle.sheet.mode));

        panel.SetActive(true);

        // Plus mode shifts the index by 4, so sheet mode 1 selects panel 1 normally and panel 5 in
        // plus mode. Only the matching panel stays active.
        var _mode = (int)bundle.sheet.mode + (BundlePackage.closet.gameMode == GAMEMODE.PLUS ? 4 : 0);
        for(int i = 0; i < modePanels.Length; i++)
        {
            modePanels[i].SetActive(i == _mode);
        }
    }
}
