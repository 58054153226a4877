/*
 * Key settings window for the four-key layout. It shows the current bindings and, on request,
 * waits for the next key press to rebind one slot. While it waits, isLockUpdate blocks the
 * window's own input and a side popup is shown.
 */
using System.Collections;
using UnityEngine;

public class OptionKeyManager : MenuWindow
{
	[Header("Key Setting")]
	[SerializeField]
	private Animation popupAnim;

	[SerializeField]
	private OptionKey[] keys;

	protected void OnEnable()
	{
		base.OnEnable();
		popupAnim.gameObject.SetActive(false);
		UpdateKeyImage();
	}

	private void UpdateKeyImage()
	{
		// Only four slots are drawn, read from the KEY.Key4 layout.
		for (int i = 0; i < 4; i++)
		{
			keys[i].UpdateKey(BundlePackage.setting.GetKey(KEY.Key4, i));
		}
	}

	public void OnChangeKey(int keyIndex)
	{
		StartCoroutine(IEChangeKey(keyIndex));
	}

	private IEnumerator IEChangeKey(int keyIndex)
	{
		isLockUpdate = true;
		popupAnim.gameObject.SetActive(true);
		popupAnim.Play("PopupSideOpen");
		KeyCode[] keyCodes = (KeyCode[])System.Enum.GetValues(typeof(KeyCode));
		KeyCode selectKey = KeyCode.None;
		yield return new WaitForEndOfFrame(); 
		while (selectKey == KeyCode.None)
		{
			// Return is never accepted as a binding. The scan takes the first KeyCode in enum
			// order that went down this frame.
			if (Input.anyKeyDown && !Input.GetKeyDown(KeyCode.Return))
			{
				foreach (KeyCode keyCode in keyCodes)
				{
					if (Input.GetKeyDown(keyCode))
					{
						selectKey = keyCode;
						break;
					}
				}
			}
			yield return null;
		}
		// Escape cancels without changing the binding.
		if (selectKey != KeyCode.Escape)
		{
            BundlePackage.setting.SetKey(KEY.Key4, keyIndex, selectKey);
			UpdateKeyImage();
		}
		popupAnim.Play("PopupSideClose");
		isLockUpdate = false;
	}
}
