/*
 * Plays a gift sequence, using the bundle whose rootFileName is "BINGO" for album art, audio and
 * video. Start records the gift in PlayerPrefs, loads the audio asynchronously and, once the clip
 * arrives, prepares the video and fades in. OpenGift starts audio and video together and runs
 * CloseGift, which reveals the panels on a timer and returns to Title after Return is pressed.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;

public class GiftMusic : MonoBehaviour
{
	[SerializeField] private GameObject animPanel;
	[SerializeField] private GameObject videoPanel;
	[SerializeField] private Image album;
	[SerializeField] private VideoPlayer videoPlayer;
	[SerializeField] private AudioSource audioSource;

	void Start()
	{
		PlayerPrefs.SetInt("GIFT_BINGO", 1);
		animPanel.SetActive(false);
		videoPanel.SetActive(false);

		// First throws if no bundle has this root name.
		var bingoBundle = BundlePackage.allBundles.First(b => b.rootFileName == "BINGO");
		album.sprite = bingoBundle.album;
		MusicDB.LoadAudioClip(bingoBundle.original.audioUrl, clip => {
			audioSource.clip = clip;
			videoPlayer.url = bingoBundle.videoUrl;
			videoPlayer.Prepare();
			audioSource.time = 0f;
			// The audio restarts at 0 while the video is set 0.2 s in.
			videoPlayer.time = 0.20f;
			Fader.Instance.FadeIn();
		});
	}

	public void OpenGift()
	{
		audioSource.Play();
		videoPlayer.Play();
		StartCoroutine(CloseGift());
	}

	private IEnumerator CloseGift()
	{
		// The video panel appears 0.2 s after playback starts, the animation panel 15 s later, and
		// Enter is accepted from 3 s after that.
		yield return new WaitForSeconds(0.2f);
		videoPanel.SetActive(true);
		yield return new WaitForSeconds(15f);
		animPanel.SetActive(true);
		yield return new WaitForSeconds(3f);
		// Polls once per frame until Return is pressed; the break stops a second fade from
		// starting.
		while (true) {
			if (Input.GetKeyDown(KeyCode.Return)) {
				AudioManager.Instance.PlaySe(AudioManager.SE.CloseOption, false);
				Fader.Instance.FadeOut(() => SceneManager.LoadSceneAsync("Title"));
				break;
			}
			yield return null;
		}
	}
}
