/*
 * Prepares the play-field background on Awake. It chooses between the album image, the video and
 * neither, dims the result by the video-brightness setting, and shifts every gear content to the
 * configured x.
 */
using UnityEngine;
using UnityEngine.UI;

public class GearBox : MonoBehaviour
{
    [SerializeField]
    private Image backImage;
    [SerializeField]
    private Image backBrightness;
    [SerializeField]
    private RawImage videoTexture;
    [SerializeField]
    private RectTransform[] gearContents;

    protected void Awake()
    {
        OnSetupBGA();
        OnSetupPosition();
    }

    protected virtual void OnSetupBGA()
    {
        // Returning here also skips the brightness overlay below.
        if(!videoTexture.gameObject.activeSelf) return;

        if (BundlePackage.setting.videoShow == VIDEO_SHOW.BLIND)
        {
            // Blind mode hides both the image and the video.
            backImage.enabled = false;
            videoTexture.enabled = false;
        }

        else if (BundlePackage.setting.videoShow == VIDEO_SHOW.THUMNAIL || string.IsNullOrEmpty(BundlePackage.user.selectedBundle.original.videoUrl))
        {
            // Thumbnail mode, or a bundle without a video URL, shows the album art instead of the
            // video. The image is disabled when there is no sprite.
            backImage.sprite = BundlePackage.user.selectedBundle?.album;
            backImage.enabled = backImage.sprite != null;
            videoTexture.enabled = false;
        }

        else backImage.enabled = false;

        // Brightness 10 gives no dimming, and 0 gives a fully black overlay.
        backBrightness.color = new Color(0, 0, 0, (10 - BundlePackage.setting.VideoBrightness) / 10f);
    }

    private void OnSetupPosition()
    {
        BundlePackage.setting.GetGearPosition(out float x);

        foreach (var content in gearContents)
            content.localPosition = new Vector3(x, content.localPosition.y, 0);
    }
}
