/*
 * Gear option window that previews settings live. It switches between the thumbnail and the video
 * background, darkens the background by brightness, mirrors the panel for a right-side gear, and
 * forwards updates to GearPreview. OnEnable sets up the preview and then refreshes each of these.
 */
using UnityEngine;
using UnityEngine.UI;

public class OptionGear : MenuWindow
{
	[SerializeField]
	private Image backImage;

	[SerializeField]
	private RawImage videoImage;

	[SerializeField]
	private Image backBrightnessImage;

	[SerializeField]
	private GearPreview gearPreview;

	[SerializeField]
	private Transform optionPanel;

	protected void OnEnable()
	{
		backImage.enabled = false;
		gearPreview.SetupGear();
		base.OnEnable();
		OnUpdateVideoShow();
		OnUpdateVideoBrightness();
		OnUpdateGearPosition();
	}

	public void OnUpdateCharacterShow()
	{
        gearPreview.OnUpdateCharacterShowOption(BundlePackage.closet.skinID);
	}

	public void OnUpdateVideoShow()
	{
        // Both images are off when video display is set to off.
        backImage.enabled = (BundlePackage.setting.videoShow == VIDEO_SHOW.THUMNAIL);
        videoImage.enabled = (BundlePackage.setting.videoShow == VIDEO_SHOW.VIDEO);
	}

	public void OnUpdateVideoBrightness()
	{
		// Alpha is (10 - brightness) / 10. For example, brightness 7 gives a 0.3 black overlay and
		// brightness 10 gives none.
		backBrightnessImage.color = new Color(0f, 0f, 0f, (10 - BundlePackage.setting.VideoBrightness) / 10f);
	}

	public void OnUpdateGearPosition()
	{
		int position;
		position = BundlePackage.setting.GetGearPosition(out _);
		// Position 2, shown as right in the settings row, flips the option panel horizontally.
		CustomMethod.FlipLocalX(optionPanel, position == 2);
		gearPreview.OnUpdatePreviewPosition();
	}

	public void OnUpdateGearBrightness()
	{
		gearPreview.OnUpdateGearBrightness();
	}
}
