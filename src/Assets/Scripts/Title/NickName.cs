/*
 * Nickname prompt. Open fills the field with the current name, shows the panel and starts a
 * coroutine that waits for Enter. OnConfirm saves the trimmed name, closes the window and runs the
 * callback once.
 */
using System;
using System.Collections;
using TMPro;
using UnityEngine;

/// <summary>
/// 닉네임 입력창, Enter 로 확정하면 저장하고 닫힘
/// </summary>
public class NickName : Singleton<NickName>
{
	[SerializeField] private GameObject		panel;
	[SerializeField] private TMP_InputField	inputField;

	private Action onEnd;

	void Start()
	{
		// 열려있지 않으면 숨김
		if (onEnd == null)
			panel.SetActive(false);
	}

	public void Open(Action onEnd)
	{
		this.onEnd = onEnd;

		inputField.text = BundlePackage.user.UserName;
		panel.SetActive(true);
		inputField.ActivateInputField();
		Windows.OpenWindow(gameObject);

		StartCoroutine(IEUpdate());
	}

	private IEnumerator IEUpdate()
	{
		// 창을 연 키 입력은 넘김
		yield return null;

		while (true) {
			if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter)) {
				if (OnConfirm())
					break;
			}
			yield return null;
		}
	}

	private bool OnConfirm()
	{
		var userName = inputField.text.Trim();
		// A blank name keeps the prompt open, and the coroutine goes on waiting for Enter.
		if (string.IsNullOrWhiteSpace(userName)) {
			Singleton<SystemPopup>.Instance.Show("닉네임을 입력해주세요.");
			inputField.ActivateInputField();
			return false;
		}

		AudioManager.Instance.PlaySe(AudioManager.SE.ConfirmButton);
		BundlePackage.user.UserName = userName;

		panel.SetActive(false);
		Windows.CloseWindow(gameObject);

		// onEnd is cleared before invoking, so a callback that calls Open again keeps its new
		// callback.
		var callback = onEnd;
		onEnd = null;
		callback?.Invoke();
		return true;
	}
}
