/*
 * Data menu with three confirm-popup actions: export save data, reset system settings, or wipe all
 * saved data. Each action first locks this window and its buttons. Choosing the second popup
 * answer releases the lock after 0.1 s. Confirming ends either in quitting (export) or in a fade
 * back to the DataLoad scene (the resets).
 */
using System.Collections;
using System.Diagnostics;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

public class OptionDataExport : MenuWindow
{
	[SerializeField]
	private GameObject explanation;

	private void Start()
	{
		explanation.SetActive(value: false);
	}

	public override void SwitchLockUpdate(bool isLock)
	{
		base.SwitchLockUpdate(isLock);
		// Each button is locked as well as the window, so none of them reacts while a popup is
		// open.
		foreach (UIButton button in buttons)
		{
			button.SwitchLockUpdate(isLock);
		}
	}

	private void ReleaseLock()
	{
		SwitchLockUpdate(isLock: false);
	}

	public void OnTryExportData()
	{
		SwitchLockUpdate(isLock: true);
		Popup.Instance.Show("<size=120%>데이터 내보내기</size>\n유저 데이터를 로컬 파일로 내보내겠습니까?", "예", "아니오", delegate(int index)
		{
			if (index == 0)
			{
				Singleton<BundlePackage>.Instance.ExportSaveData();
				explanation.SetActive(value: true);
				StartCoroutine(IEExplanation());
			}
			else
			{
				// Invoke finds ReleaseLock by its name string, so renaming that method breaks the
				// release.
				Invoke("ReleaseLock", 0.1f);
			}
		});
	}

	public void OnTryRemoveSetting()
	{
		SwitchLockUpdate(isLock: true);
		Popup.Instance.Show("<size=120%>옵션 값 되돌리기</size>\n시스템 설정 값을 초기화 할까요?\n<size=80%>(해상도,기어,볼륨 등등)</size>", "예", "아니오", delegate(int index)
		{
			if (index == 0)
			{
				// Only the settings key is removed, and the settings are then reinitialised before
				// the reload.
				PlayerPrefs.DeleteKey(Paths.KEY_SAVE_SETTING);
                BundlePackage.setting.Init(isForce: true);
				Singleton<Fader>.Instance.FadeOut(delegate
				{
					InitializeGame();
				});
			}
			else
			{
				Invoke("ReleaseLock", 0.1f);
			}
		});
	}

	public void OnTryRemoveAll()
	{
		SwitchLockUpdate(isLock: true);
		Popup.Instance.Show("<size=120%>유저 데이터 초기화</size>\n모든 세이브 데이터를 초기화할까요?\n<color=#AA1111><size=80%>(경고:삭제시킨 데이터는 책임 못집니다?)</size></color>", "예", "아니오", delegate(int index)
		{
			if (index == 0)
			{
				// DeleteAll clears every PlayerPrefs key of the application, including the
				// settings key.
				PlayerPrefs.DeleteAll();
                BundlePackage.setting.Init(isForce: true);
				Singleton<Fader>.Instance.FadeOut(delegate
				{
					InitializeGame();
				});
			}
			else
			{
				Invoke("ReleaseLock", 0.1f);
			}
		});
	}

	private void InitializeGame()
	{
		Windows.ResetWindow();
		SceneManager.LoadScene("DataLoad");
	}

	private IEnumerator IEExplanation()
	{
		// Waiting one frame lets the explanation panel render before the screenshot is taken.
		yield return null;
		// The screenshot goes into the save-data folder under the parent of Application.dataPath.
		// One second later that folder is opened and the game quits.
		string parentDirectory = Path.GetDirectoryName(Application.dataPath);
		string folderPath = Path.Combine(parentDirectory, Paths.FOLDER_SAVE_DATA);
		ScreenCapture.CaptureScreenshot(Path.Combine(folderPath, "사용설명서.png"));
		yield return new WaitForSeconds(1f);
		Application.OpenURL(folderPath);
		Application.Quit();
	}
}
