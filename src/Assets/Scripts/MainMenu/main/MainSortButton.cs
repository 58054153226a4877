/*
 * Sort option button that labels itself with a SORTER value and raises events on select and
 * submit, which MainSort subscribes to.
 */
using System;
using TMPro;
using UnityEngine;

public class MainSortButton : UIButton
{
	public event Action<SORTER> OnSelectedEvent;
	[SerializeField]
	private TMP_Text[] titleTexts;

	private SORTER type;

	public event Action onSubmitEvent;

	public void SetupText(SORTER type)
	{
		// The stored type is what OnSelectedEvent reports, so SetupText must run before the button
		// can be selected.
		this.type = type;
		string text = CustomMethod.ToText(type);
		foreach (TMP_Text titleText in titleTexts)
		{
			titleText.text = text;
		}
	}

	public override void OnSelect()
	{
		base.OnSelect();
		this.OnSelectedEvent?.Invoke(type);
	}

	public override void OnSubmit()
	{
		base.OnSubmit();
		this.onSubmitEvent?.Invoke();
	}
}
