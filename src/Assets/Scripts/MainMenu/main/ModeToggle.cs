/*
 * Thin wrapper around a mode Toggle. It swaps the on and off images between the normal and plus
 * sprite sets of a ResourceBundle.ModeSprite, sets the toggle state, and shows or hides its
 * object.
 */
using UnityEngine;
using UnityEngine.UI;

public class ModeToggle : MonoBehaviour
{
	[SerializeField]
	private Toggle toggle;

	[SerializeField]
	private Image onSpriteRenderer;

	[SerializeField]
	private Image offSpriteRenderer;

	public void ChangeSprite(ResourceBundle.ModeSprite sprite, bool isPlusMode)
	{
		onSpriteRenderer.sprite = (isPlusMode ? sprite.plusOn : sprite.normalOn);
		offSpriteRenderer.sprite = (isPlusMode ? sprite.plusOff : sprite.normalOff);
	}

	public void SwitchToggle(bool isOn)
	{
		toggle.isOn = isOn;
	}

	public void SetActive(bool isActive)
	{
		base.gameObject.SetActive(isActive);
	}
}
