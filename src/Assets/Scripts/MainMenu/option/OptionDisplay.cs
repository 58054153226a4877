/*
 * Option row that shows and changes either the display mode or the resolution, as chosen by the
 * serialized type. Left and right ask BundlePackage.setting to step the value. Only when it
 * reports a change does the row play a slide sound and rewrite every text in displayTexts. Init
 * fills the texts from the current setting.
 */
using TMPro;
using UnityEngine;

public class OptionDisplay : UIButton
{
	public enum DISPLAY_SETTING
	{
		Display,
		Resolution
	}

	[Header("DisplaySetting")]
	[SerializeField]
	private DISPLAY_SETTING type;

	[SerializeField]
	private TMP_Text[] displayTexts;

	public override void Init()
	{
		UpdateDisplay();
	}

	private void UpdateDisplay()
	{
		string text = string.Empty;
		switch (type)
		{
		case DISPLAY_SETTING.Display:
			// Display modes other than FullScreen and Window leave the text empty.
			text = BundlePackage.setting.displayMode switch
			{
				DISPLAY_MODE.FullScreen => "전체 화면", 
				DISPLAY_MODE.Window => "윈도우", 
				_ => text, 
			};
			break;
		case DISPLAY_SETTING.Resolution:
		{
			Resolution resolution = BundlePackage.setting.GetResolution();
			// Shown as width x height, for example 1920x1080.
			text = $"{resolution.width}x{resolution.height}";
			break;
		}
		}
		foreach (TMP_Text displayText in displayTexts)
		{
			displayText.text = text;
		}
	}

	protected override UIButton OnArrowLeft()
	{
		bool isChanged = false;
		switch (type)
		{
		case DISPLAY_SETTING.Display:
            isChanged = BundlePackage.setting.ChangeDisplayMode(isLeft: true);
			break;
		case DISPLAY_SETTING.Resolution:
            isChanged = BundlePackage.setting.ChangeResolution(isLeft: true);
			break;
		}
		if (isChanged)
		{
			AudioManager.Instance.PlaySe(AudioManager.SE.SlideMove);
			UpdateDisplay();
		}
		return this;
	}

	protected override UIButton OnArrowRight()
	{
		bool isChanged = false;
		switch (type)
		{
		case DISPLAY_SETTING.Display:
            isChanged = BundlePackage.setting.ChangeDisplayMode(isLeft: false);
			break;
		case DISPLAY_SETTING.Resolution:
            isChanged = BundlePackage.setting.ChangeResolution(isLeft: false);
			break;
		}
		if (isChanged)
		{
			AudioManager.Instance.PlaySe(AudioManager.SE.SlideMove);
			UpdateDisplay();
		}
		return this;
	}
}
