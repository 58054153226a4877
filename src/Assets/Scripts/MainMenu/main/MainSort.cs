/*
 * Sort menu where the player picks a sort type and flips ascending or descending order with Tab.
 * Open remembers the current type and order. Selecting a MainSortButton updates selectedType.
 * Submitting either saves a changed type and reports true through onEndClose, or falls back to
 * Close, which restores the remembered values and reports false. Both paths play the close
 * animation, and OnEndCloseAnim then closes and hides the window.
 */
using System;
using TMPro;
using UnityEngine;

public class MainSort : MenuWindow
{
	[SerializeField]
	private TMP_Text orderText;

	[SerializeField]
	private Animation anim;

	private Action<bool> onEndClose;

	private SORTER originType;

	private bool originOrder;

	private SORTER selectedType;

	protected void Start()
	{
		otherCloseKeys = new KeyCode[1] { KeyCode.F4 };
	}

	protected void OnEnable()
	{
		// sortType packs the order into the type: values at or above buttons.Length mean
		// descending. The modulo therefore finds the button to highlight. For example, with 4
		// buttons, sortType 5 highlights button 1.
		firstIndex = (int)BundlePackage.setting.sortType % buttons.Length;
		selectedType = BundlePackage.setting.sortType;
		AudioManager.Instance.PlaySe(AudioManager.SE.Card);
		base.OnEnable();
	}

	protected void Update()
	{
		base.Update();
		// Tab writes the flipped order straight into settings. It then re-selects the last button,
		// so OnSelected recomputes selectedType with the new order offset.
		if (!(inputDelayTime > 0f) && !isLockUpdate && Input.anyKey && Input.GetKeyDown(KeyCode.Tab))
		{
			bool isAscending = (BundlePackage.setting.sortOrder = !BundlePackage.setting.sortOrder);
			orderText.text = (isAscending ? "<color=#FFCC00>오름차순 (A to Z)</color>" : "<color=#0EA800>내림차순 (Z to A)</color>");
			lastSelected.OnSelect();
			AudioManager.Instance.PlaySe(AudioManager.SE.ConfirmButton);
		}
	}

	protected override void InitButton(bool isActiveOnly)
	{
		// Every button is set up, not only active ones. Button i is labelled with SORTER value i,
		// so button order must follow the enum.
		base.InitButton(isActiveOnly: false);
		for (int i = 0; i < buttons.Length; i++)
		{
			if (buttons[i] is MainSortButton mainSortButton)
			{
				mainSortButton.OnSelectedEvent += OnSelected;
				mainSortButton.onSubmitEvent += OnSubmit;
				mainSortButton.SetupText((SORTER)i);
			}
		}
	}

	public void Open(Action<bool> onEndClose)
	{
		originType = BundlePackage.setting.sortType;
		originOrder = BundlePackage.setting.sortOrder;
		orderText.text = (originOrder ? "오름차순 (A to Z)" : "내림차순 (Z to A)");
		this.onEndClose = onEndClose;
		Windows.OpenWindow(base.gameObject);
		base.gameObject.SetActive(value: true);
	}

	private void OnSelected(SORTER type)
	{
		// Descending order adds buttons.Length to the value. For example, with 4 buttons, choosing
		// button 2 in descending order gives SORTER 6.
		selectedType = (SORTER)((int)type + ((!BundlePackage.setting.sortOrder) ? buttons.Length : 0));
	}

	private void OnSubmit()
	{
		// Because selectedType carries the order offset, flipping the order alone also counts as a
		// change here.
		if (originType != selectedType)
		{
			BundlePackage.setting.sortType = selectedType;
			BundlePackage.setting.Save();
			onEndClose(obj: true);
			AudioManager.Instance.PlaySe(AudioManager.SE.Card);
			anim.Play("CenterPanelClose");
		}
		else
		{
			Close();
		}
	}

	public void Close()
	{
		// Restoring both fields undoes any Tab flip made while the window was open.
		BundlePackage.setting.sortType = originType;
		BundlePackage.setting.sortOrder = originOrder;
		onEndClose?.Invoke(obj: false);
		AudioManager.Instance.PlaySe(AudioManager.SE.Card);
		anim.Play("CenterPanelClose");
	}

	public void OnEndCloseAnim()
	{
		Windows.CloseWindow(base.gameObject);
		base.gameObject.SetActive(value: false);
	}
}
