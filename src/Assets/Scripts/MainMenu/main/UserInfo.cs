/*
 * Header panel showing the user's icon, name, level and experience bar. Setup draws the stored
 * values at once. AddExp grants experience through BundlePackage.user.AddExp and then animates the
 * bar from the previous total to the new one. The level text rises and a LEVEL UP popup appears
 * each time a level boundary is crossed.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UserInfo : Singleton<UserInfo>
{
	[SerializeField]
	private Image userIcon;

	[SerializeField]
	private Image backPlane;

	[SerializeField]
	private TMP_Text userName;

	[SerializeField]
	private TMP_Text userLevel;

	[SerializeField]
	private TMP_Text expText;

	[SerializeField]
	private Image expFill;

	public void Setup()
	{
        userIcon.sprite = BundlePackage.resourceBundle.GetIcon("icon", BundlePackage.closet.iconID.ToString().ToLower());
        userName.text = BundlePackage.user.UserName;
        userLevel.text = ConvertLevel(BundlePackage.user.UserLevel);
        // The fill is the progress inside the current level. For example, with a LEVEL_EXP of 100
        // and 250 total exp, the bar shows 0.5.
        UpdateExp((float)BundlePackage.user.UserExp % User.LEVEL_EXP / User.LEVEL_EXP);
	}

	public void AddExp()
	{
		StartCoroutine(ExpProcess());
	}

	private IEnumerator ExpProcess()
	{
		var (startLevel, beforeExp) = BundlePackage.user.AddExp();
		float currentExp = beforeExp;
		float endExp = BundlePackage.user.UserExp;
		// The bar advances by offsetExp per second, so any gain takes about one second to fill.
		// When no exp is gained the loop below never runs.
		float offsetExp = endExp - currentExp;

		float LEVEL_EXP = User.LEVEL_EXP;
		while (currentExp < endExp)
		{
			currentExp = Mathf.Clamp(currentExp + offsetExp * Time.deltaTime, 0f, endExp);
			// Level is one plus the number of whole levels completed. For example, 250 exp with a
			// LEVEL_EXP of 100 gives level 3.
			int level = 1 + (int)(currentExp / LEVEL_EXP);
			if (startLevel < level)
			{
				startLevel = level;
				userLevel.text = ConvertLevel(startLevel);
				Singleton<SystemPopup>.Instance.Show("<size=150%>LEVEL UP!</size>");
			}
			UpdateExp(currentExp % LEVEL_EXP / LEVEL_EXP);
			yield return null;
		}
	}

	private void UpdateExp(float fill)
	{
		expText.text = $"{(fill * 100f).ToString("N0")}%";
		expFill.fillAmount = fill;
	}

	private string ConvertLevel(int level)
	{
		return $"<size=40%>LV.</size>{level}";
	}
}
