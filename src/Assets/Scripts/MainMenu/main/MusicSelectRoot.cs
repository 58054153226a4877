/*
 * Base behaviour for music select screens. It fills the info panel, plays preview videos, adjusts
 * the user speed, starts a song, and routes commands returned by the option window. Input is
 * locked in Awake and unlocked in OnEndFadeIn. Each command that leaves the scene or quits locks
 * it again. PlayMusic stores the chosen bundle, sets up the loading objects, hides the option
 * handler, and plays the screen mask animation.
 */
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Video;

public class MusicSelectRoot : MonoBehaviour
{
	[Header("Select")]
	[SerializeField]
	protected MainMusicInfo musicInfo;

	[SerializeField]
	protected VideoPlayer previewVideo;

	[SerializeField]
	private Animation screenMaskAnim;

	[Header("Content")]
	[SerializeField]
	private TMP_Text speedText;

	/// <summary>
	/// Handed to TimmingGuide.beforeScene when the timing scene is loaded.
	/// </summary>
	protected string sceneName;

	protected bool isLockInput;

	private void Awake()
	{
		isLockInput = true;
	}

	protected void SetupMusicInfo(PlayMusicBundle bundle)
	{
		musicInfo.SetupMusicInfo(bundle);
	}

	protected void SetupMusicInfo(MainMusicBundle bundle)
	{
		musicInfo.SetupMusicInfo(bundle);
	}

	protected void PlayVideo(string previewUrl)
	{
		previewVideo.url = previewUrl;
		previewVideo.time = 0.0;
		previewVideo.Play();
	}

	protected void OnChangeSpeed(float rate)
	{
        // Each call moves the speed by 0.1 times rate, so a rate of -1 takes 2.0 to 1.9. The "#.0"
        // format keeps one decimal and drops a leading zero, so 0.5 shows as ".5".
        BundlePackage.user.UserSpeed += 0.1f * rate;
		speedText.text = "현재 배속 : X" + BundlePackage.user.UserSpeed.ToString("#.0");
		AudioManager.Instance.PlaySe(AudioManager.SE.SlideMove);
	}

	protected void PlayMusic(PlayMusicBundle bundle)
	{
        BundlePackage.user.selectedBundle = bundle;
		Singleton<OptionHandler>.Instance.gameObject.SetActive(value: false);
		Singleton<MainLoading>.Instance.Setup();
		Singleton<LoadingFader>.Instance.Setup();
		AudioManager.Instance.PlaySe(AudioManager.SE.PlayMusic);
		// The preview is paused rather than stopped while the mask animation plays.
		previewVideo.Pause();
		screenMaskAnim.Play();
	}

	public void OnEndFadeIn()
	{
		isLockInput = false;
		AudioManager.Instance.SwitchMute(isMute: false);
	}

	public void OnCloseOption(string command)
	{
		// Any command not matched below, such as continue, leaves the input lock unchanged.
		if (command == "goTitle")
		{
			isLockInput = true;
			Singleton<Fader>.Instance.FadeOut(delegate
			{
				SceneManager.LoadScene("Title");
			});
			return;
		}
		if (command == "timming")
		{
			isLockInput = true;
			Singleton<Fader>.Instance.FadeOut(delegate
			{
				TimmingGuide.beforeScene = sceneName;
				SceneManager.LoadScene("Timming");
			});
			return;
		}
		if (command == "exitGame")
		{
			isLockInput = true;
			Application.Quit();
		}
	}

	private void OnLoading()
	{
		Singleton<MainLoading>.Instance.StartLoading();
	}
}
