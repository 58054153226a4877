/*
 * Key binding button that shows a key's name and resizes its panel and text to fit.
 */
using TMPro;
using UnityEngine;

public class OptionKey : UIButton
{
	[Header("Key")]
	[SerializeField]
	private RectTransform keyPanelRect;

	[SerializeField]
	private RectTransform keyTextRect;

	[SerializeField]
	private TMP_Text keyText;

	public void UpdateKey(KeyCode key)
	{
		keyText.text = key.ToString();
		// Both rects get the text's preferred width plus 25 units, and their heights stay the
		// same.
		keyPanelRect.sizeDelta = new Vector2(keyText.preferredWidth + 25f, keyPanelRect.sizeDelta.y);
		keyTextRect.sizeDelta = new Vector2(keyText.preferredWidth + 25f, keyTextRect.sizeDelta.y);
	}
}
