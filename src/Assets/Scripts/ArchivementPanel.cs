/*
 * Renders one achievement entry in the list: icon, frame, title, description, progress and reward,
 * plus an outline toggled by OnSwitchSelected.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Lordetra.Archive;

public class ArchivementPanel : MonoBehaviour, ISoloButtons<ArchiveData>
{
    // Property
    private RectTransform rect;
    /// <summary>
    /// Looks up the RectTransform on first use and reuses it afterwards.
    /// </summary>
    public RectTransform Rect
    {
        get
        {
            if (rect == null)
            {
                rect = GetComponent<RectTransform>();
            }

            return rect;
        }
    }

    // Reference
    [SerializeField] private Image iconImage, frameImage;
    [SerializeField] private TMP_Text titleText, descriptionText;
    [SerializeField] private GameObject completeImage;
    [SerializeField] private GameObject outline;

    [Header("Reward")]
    [SerializeField] private TMP_Text progressText;
    [SerializeField] private Image progressBack, progressFill;
    [SerializeField] private TMP_Text rewardText;

    // Methods
    public void Setup(ArchiveData data)
    {
        completeImage.SetActive(data.isComplete);

        iconImage.sprite = data.icon;
        frameImage.sprite = data.rankFrame;

        titleText.text = data.Title;
        // Hidden entries show a fixed placeholder text until they are complete.
        descriptionText.text = (!data.isComplete && data.isHidden) ? "내용을 알 수 없습니다." : data.Description;

        // OhMyEye and event entries get no progress bar; event entries also skip the progress text
        // below.
        bool isUpdateVisual = data.id != ARCHIVEMENT.OhMyEye && !data.IsEvent;
        progressText.enabled = progressBack.enabled = progressFill.enabled = isUpdateVisual;

        if (!data.IsEvent)
        {
            int curProgress = 0;
            int maxProgress = 0;
            string text = string.Empty;
            if (data.id == ARCHIVEMENT.PointRich)
            {
                curProgress = data.progress;
                // PointRich targets are counted in units of ten thousand points, so a target of
                // 200 becomes 2,000,000. From one million points on, the text switches to
                // ten-thousand units and truncates: 1,234,567 of 2,000,000 shows as 123만 / 200만.
                maxProgress = data.maxProgress * 10000;

                if (curProgress < 1000000)
                {
                    text = curProgress.ToString("#,##0") + " / " + maxProgress.ToString("#,##0");
                }
                else
                {
                    text = string.Format("{0}만 / {1}만", (int)(curProgress * 0.0001), (int)(maxProgress * 0.0001));
                }
            }
            else
            {
                curProgress = data.progress;
                maxProgress = data.maxProgress;
                text = curProgress.ToString("#,##0") + " / " + maxProgress.ToString("#,##0");
            }

            progressText.text = text;
            // The fill is the plain ratio of progress to target, so 30 of 50 fills 0.6.
            progressFill.fillAmount = (float)curProgress / maxProgress;
        }

        rewardText.text = data.Reward.ToString("#,##0");
        // Each Setup clears the selection outline, so a reused panel does not keep an old
        // highlight.
        OnSwitchSelected(false);
    }

    public void OnSwitchSelected(bool isOn)
    {
        outline.SetActive(isOn);
    }
}
