/*
 * Shows the random level range as a row of toggles, one per level, and saves the closet data when
 * the window closes. MainRandomButton reaches it through the static Instance to redraw after each
 * change.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainRandomLevel : MenuWindow
{
	public static MainRandomLevel Instance { get; private set; }

	[Header("Random")]
	[SerializeField]
	private Toggle[] levelToggles;

	protected void Start()
	{
		// Return is added as an extra close key.
		otherCloseKeys = new KeyCode[1] { KeyCode.Return };
	}

	protected void OnEnable()
	{
		// Instance is set only by the first enabled window and is never cleared on disable.
		if (Instance == null)
		{
			Instance = this;
		}
		base.OnEnable();
		Windows.OpenWindow(base.gameObject);
		UpdateRandomLevel();
	}

	protected void OnDisable()
	{
		Windows.CloseWindow(base.gameObject);
		BundlePackage.closet.Save();
	}

	public void UpdateRandomLevel()
	{
		for (int i = 0; i < levelToggles.Length; i++)
		{
			// Toggle index 0 stands for level 1. For example, with min 3 and max 6, toggles 2 to 5
			// are on.
			int level = i + 1;
            levelToggles[i].isOn = (BundlePackage.closet.RandomLevel.min <= level && level <= BundlePackage.closet.RandomLevel.max);
		}
	}

	public void ClosePanel()
	{
		OnCloseForce();
	}
}
