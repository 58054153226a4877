/*
 * Fills the scrolling achievement list with the entries held by the archive bundle, shows the
 * current stone balance, and shows or hides the up and down arrows as the base list reports.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Lordetra.Archive;

public class ArchiveManager : UpdownSoloButton<ArchivementPanel, ArchiveData>
{
    [Header("Archivement")]
    [SerializeField] private TMP_Text rewardText;

    [SerializeField] private Image arrowUp, arrowDown;

    public override ArchiveData[] GetDatas()
    {
        return BundlePackage.archivement.archiveDatas;
    }

    public override void Init()
    {
        base.Init();

        rewardText.text = BundlePackage.archivement.GamramStone.ToString("#,##0");
    }

    protected override void UpdateSlider(bool isUp, bool isDown)
    {
        arrowUp.enabled = isUp;
        arrowDown.enabled = isDown;
    }
}
