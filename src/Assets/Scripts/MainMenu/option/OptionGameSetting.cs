/*
 * Option row for either the video background display or the gear position, as picked by type. The
 * arrows step the value in BundlePackage.setting. On a change, the row plays a sound, rewrites its
 * texts and fires onChangeSettings. Init fills the texts the same way.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;

public class OptionGameSetting : UIButton
{
	public enum GAME_SETTING
	{
		Video,
		GearPosition
	}

	[Header("GameSetting")]
	[SerializeField]
	private GAME_SETTING type;

	[SerializeField]
	private TMP_Text[] settingTexts;

	[SerializeField]
	private UnityEvent onChangeSettings;

	public override void Init()
	{
		UpdateSetting();
	}

	private void UpdateSetting()
	{
		string text = string.Empty;
		switch (type)
		{
		case GAME_SETTING.Video:
			// Any video value other than THUMNAIL or VIDEO reads as off.
			text = BundlePackage.setting.videoShow switch
			{
				VIDEO_SHOW.THUMNAIL => "이미지", 
				VIDEO_SHOW.VIDEO => "켜기", 
				_ => "끄기", 
			};
			break;
		case GAME_SETTING.GearPosition:
        {
			// Only the returned index is used and the out value is discarded. Indices outside 0 to
			// 2 display as left.
			int position = BundlePackage.setting.GetGearPosition(out _);
			text = position switch
			{
				0 => "좌측", 
				1 => "중앙", 
				2 => "우측", 
				_ => "좌측", 
			};
			break;
		}
		}
		foreach (TMP_Text settingText in settingTexts)
		{
			settingText.text = text;
		}
		// This also fires from Init, so listeners run once when the row is set up, not only on
		// changes.
		onChangeSettings?.Invoke();
	}

	protected override UIButton OnArrowLeft()
	{
		bool isChanged = false;
		switch (type)
		{
		case GAME_SETTING.Video:
            isChanged = BundlePackage.setting.ChangeVideoShowing(isLeft: true);
			break;
		case GAME_SETTING.GearPosition:
            isChanged = BundlePackage.setting.ChangeGearPosition(isLeft: true);
			break;
		}
		if (isChanged)
		{
			AudioManager.Instance.PlaySe(AudioManager.SE.SlideMove);
			UpdateSetting();
		}
		return this;
	}

	protected override UIButton OnArrowRight()
	{
		bool isChanged = false;
		switch (type)
		{
		case GAME_SETTING.Video:
            isChanged = BundlePackage.setting.ChangeVideoShowing(isLeft: false);
			break;
		case GAME_SETTING.GearPosition:
            isChanged = BundlePackage.setting.ChangeGearPosition(isLeft: false);
			break;
		}
		if (isChanged)
		{
			AudioManager.Instance.PlaySe(AudioManager.SE.SlideMove);
			UpdateSetting();
		}
		return this;
	}
}
