/*
 * Option screen loaded as an additive scene. Show records the calling scene and a close callback
 * in static fields and loads the scene, refusing while one is already open. On enable the screen
 * plays its open animation, shows the speed panel only for Game and Story, and activates just the
 * first sub-window. OnCloseOption stores the command and plays the close animation. OnClose
 * unloads the scene, and OnDestroy then hands the stored command to the callback, saves settings
 * and clears the open flag.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Option : MonoBehaviour
{
	public enum SCENE
	{
		Title,
		Main,
		Game,
		Story,
		Editor,
		Timming
	}

	public static Option Instance { get; private set; }

	[SerializeField]
	private MenuWindow[] windows;

	[SerializeField]
	private OptionSpeed optionSpeed;

	private Animation anim;

	private string command;

	private bool isClosing;

	public static SCENE scene { get; private set; }

	private static Action<string> onCloseOption;

	private static bool isOpenOption = false;

	protected void OnEnable()
	{
		Instance = this;
		Windows.OpenWindow(base.gameObject);
		AudioManager.Instance.PlaySe(AudioManager.SE.OpenOption, isLock: true);
		anim = GetComponent<Animation>();
		anim.Play("Option_Show");
		optionSpeed.gameObject.SetActive((scene == SCENE.Game || scene == SCENE.Story));
		foreach (MenuWindow window in windows)
		{
			window.gameObject.SetActive(false);
		}
		windows[0].gameObject.SetActive(true);
	}

	private void OnDestroy()
	{
		onCloseOption?.Invoke(command);
		Windows.CloseWindow(base.gameObject);
        BundlePackage.setting.Save();
		isOpenOption = false;
	}

	public static bool Show(SCENE scene, Action<string> onCloseOption)
	{
		if (isOpenOption)
		{
			// Returning false tells the caller nothing was opened, so it skips its pause handling.
			return false;
		}
		Option.scene = scene;
		Option.onCloseOption = onCloseOption;
		isOpenOption = true;
		SceneManager.LoadSceneAsync("Option", LoadSceneMode.Additive);
		return true;
	}

	public void OnCloseOption(string command)
	{
		// isClosing makes repeated close requests do nothing once closing has started.
		if (!isClosing)
		{
			this.command = command;
			isClosing = true;
			foreach (MenuWindow window in windows)
			{
				window.OnClosingAllPanel();
			}
			anim.Play("Option_Close");
		}
	}

	public void OnClose()
	{
		SceneManager.UnloadSceneAsync("Option");
	}
}
