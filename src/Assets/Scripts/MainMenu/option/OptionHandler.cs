/*
 * Per-scene watcher that opens the Option scene on Escape, or when the app loses focus in the Game
 * or Timming scenes. It waits 0.5 s after start and after most closes. It does nothing while a
 * window is showing or the static lock is set. The close callback resets the delay and forwards
 * the command to onClosePause.
 */
using UnityEngine;
using UnityEngine.Events;

public class OptionHandler : Singleton<OptionHandler>
{
	[SerializeField]
	private Option.SCENE optionType;

	[SerializeField]
	private UnityEvent onOpenPause;

	[SerializeField]
	private UnityEvent<string> onClosePause;

	private float inputDelay;

	private const float INPUT_DELAY = 0.5f;

	private bool isPauseScene;

	private static bool isLock;

	private void Awake()
	{
		base.Awake();
		// The lock is static, so clearing it here stops a lock from an earlier scene carrying
		// over.
		isLock = false;
	}

	private void Start()
	{
		isPauseScene = optionType == Option.SCENE.Game || optionType == Option.SCENE.Timming;
		inputDelay = INPUT_DELAY;
	}

	private void Update()
	{
		if (Windows.isShowing || isLock)
		{
			return;
		}
		inputDelay = Mathf.Clamp(inputDelay - Time.deltaTime, 0f, INPUT_DELAY);
		if (!(inputDelay > 0f))
		{
			// Losing focus opens the option screen only in pause scenes; Escape opens it
			// everywhere.
			if ((!Application.isFocused && isPauseScene) || Input.GetKeyDown(KeyCode.Escape))
			{
				OpenOption();
			}
		}
	}

	private void OpenOption() {
		if (Option.Show(optionType, CloseOption))
		{
			onOpenPause?.Invoke();
		}
	}

	private void CloseOption(string command)
	{
		try
		{
			// Unity's == treats a destroyed object as null, so a handler that was destroyed skips
			// the callback.
			if (!(base.gameObject == null))
            {
                // The continue commands skip the delay reset, so the handler can reopen at once.
                if (command != "continue" && command != "continue1")
                {
                    inputDelay = INPUT_DELAY;
                }

                onClosePause?.Invoke(command);
            }
		}
		catch
		{
		}
	}

	public static void SwitchLock(bool isLock)
	{
		OptionHandler.isLock = isLock;
	}
}
