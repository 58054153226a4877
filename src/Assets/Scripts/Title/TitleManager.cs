/*
 * Drives the title screen: a press-any-key prompt, then menus for a new or continued story, normal
 * mode, options, credits and exit. A menu action records the choice in selectMenu (and difficult),
 * disables the menu panels and fades out. OnEndFadeOut, passed as the fade callback, then loads
 * the matching scene. Keyboard handling in Update only begins after IETitle reveals the menu, and
 * it pauses while any window is showing.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

public class TitleManager : MonoBehaviour
{
	enum MENU { Story_New, Story_Delete, Continue, Normal, Option, Exit }

	[SerializeField] private StoryBundle	storyBundle;
	[SerializeField] private UserRecordBundle userRecord;

	[SerializeField] private TMP_Text		versionText;

	[Header("Content")]
	[SerializeField] private GameObject		pressObject;
	[SerializeField] private GameObject		menuObject;
	[SerializeField] private MenuWindow		menuPanel1;
	[SerializeField] private MenuWindow		menuPanel2;
	[SerializeField] private MenuWindow		menuPanel3;
	[SerializeField] private DevelopWindow	developWindow;

	[Header("LockButton")]
	[SerializeField] private UIButton		continueButton;

	private MENU			selectMenu;
	private STORY_DIFFICULT	difficult;
	/// <summary>
	/// Rolling buffer of recent letter keys, kept at five entries or fewer by HiddenCheat.
	/// </summary>
	private List<string>	cheatKeyInput = new List<string>();

	/// <summary>
	/// Set by IETitle once the menu is shown; until then Update ignores input.
	/// </summary>
	private bool isUpdate = false;

	void Awake()
	{
		// Bundle data has not been loaded yet, so control goes to the DataLoad scene first.
		if (BundlePackage.allBundles == null) {
			SceneManager.LoadScene("DataLoad");
			return;
		}
		BundlePackage.closet.Reset();
		GoogleSheetManager.UploadUserRecord(this);
	}

	void Start()
	{
		versionText.text = "v" + Application.version;
		pressObject.SetActive(true);
		menuObject.SetActive(false);

		menuPanel1.gameObject.SetActive(true);
		menuPanel2.gameObject.SetActive(false);
		menuPanel3.gameObject.SetActive(false);
		developWindow.gameObject.SetActive(false);

		BundlePackage.user.selectedBundle = null;
		Fader.Instance.FadeIn();
		// Continue is locked when there is no story save; PlayStoryContinue repeats the same
		// check.
		continueButton.SwitchLock(!storyBundle.value.isStoryData);

		// The first panel opens on the entry stored by OnEndFadeOut on the last visit: 0 after
		// story, 1 after normal mode.
		menuPanel1.firstIndex = BundlePackage.user.TitleIndex;
		// The second panel starts on entry 1 when a save exists, and on 0 otherwise.
		menuPanel2.firstIndex = storyBundle.value.isStoryData ? 1 : 0;
		storyBundle.ReloadStory();
	}

	void Update()
	{
		void HiddenCheat()
		{
			string input = string.Empty;
			if (Input.GetKeyDown(KeyCode.W))
				input = "W";
			else if (Input.GetKeyDown(KeyCode.J))
				input = "J";
			else if (Input.GetKeyDown(KeyCode.M))
				input = "M";
			else if (Input.GetKeyDown(KeyCode.A))
				input = "A";
			else if (Input.GetKeyDown(KeyCode.X))
				input = "X";

			// The oldest entry is dropped even when no tracked letter was pressed. With W, J, M,
			// A, X stored, pressing Tab leaves four entries.
			if (cheatKeyInput.Count >= 5)
				cheatKeyInput.RemoveAt(0);
			if (!string.IsNullOrEmpty(input))
				cheatKeyInput.Add(input);
		}

		// Skips frames with no new key press, frames with an open window, and every frame before
		// the menu appears.
		if (Windows.isShowing || !Input.anyKeyDown || !isUpdate)
			return;

		HiddenCheat();

		// Tab opens the patch page given by the server version data, only when that address is
		// set.
		if (Input.GetKeyDown(KeyCode.Tab) && !string.IsNullOrEmpty(DALTENIA.Version.VersionBundle.patchUrl)) {
			Application.OpenURL(DALTENIA.Version.VersionBundle.patchUrl);
		}
	}

	public void OnStartTitle()
	{
		if (string.IsNullOrEmpty(BundlePackage.user.UserName)) {
			// A user with no name must enter a nickname before the title prompt continues.
			Singleton<NickName>.Instance.Open(() => StartCoroutine(IETitle()));
		} else {
			StartCoroutine(IETitle());
		}
	}

	private IEnumerator IETitle()
	{
		// The half-second delay keeps the key that started this from also passing the wait below.
		yield return new WaitForSeconds(0.5f);
		while (true) {
			if (!Windows.isShowing && Input.anyKey)
				break;
			yield return null;
		}
		AudioManager.Instance.PlaySe(AudioManager.SE.ConfirmButton, false);
		pressObject.SetActive(false);
		menuObject.SetActive(true);
		isUpdate = true;
	}

	public void OnEndFadeOut()
	{
		// Runs as the fade-out callback, after one of the menu actions has set selectMenu.
		switch (selectMenu) {
			case MENU.Story_New:
			// A new story and a story replacing an old save both create a fresh save at the chosen
			// difficulty.
			case MENU.Story_Delete:
				storyBundle.NewSaveFile(difficult);
				BundlePackage.user.isStoryMode = true;
				SceneManager.LoadScene("StoryMain");
				// Written after LoadScene is called; Start reads it on the next visit as menu
				// panel one's first index.
				BundlePackage.user.TitleIndex = 0;
				break;
			case MENU.Continue:
				BundlePackage.user.isStoryMode = true;
				SceneManager.LoadScene("StoryMain");
				BundlePackage.user.TitleIndex = 0;
				break;
			case MENU.Normal:
				BundlePackage.user.isStoryMode = false;
				SceneManager.LoadScene("Main");
				BundlePackage.user.TitleIndex = 1;
				break;
			case MENU.Exit:
				StartCoroutine(ExitArchivement());
				break;
		}
	}

	private IEnumerator ExitArchivement()
	{
		// When an achievement popup is on screen, such as one raised by ExitGame's check, quitting
		// waits 1.5 s.
		if (Singleton<ArchivementPopup>.Instance.IsShowing)
			yield return new WaitForSeconds(1.5f);
		Application.Quit();
	}

	private void SwitchMenuPanel(bool isOn)
	{
		// Only the first panel is null-checked; the other two are assumed set alongside it.
		if (menuPanel1 == null) return;
		menuPanel1.enabled = isOn;
		menuPanel2.enabled = isOn;
		menuPanel3.enabled = isOn;
	}

	public void PlayStoryNew(int index)
	{
		if (storyBundle.value.isStoryData) {
			// When a save exists, a YES/NO popup asks first. Button 0 (YES) replaces the save at
			// the chosen difficulty, and any other choice re-enables the menus.
			Singleton<Popup>.Instance.Show("<size=40>경고</size>\n기존 플레이 데이터가 있습니다.\n삭제 후 새로 시작하시겠습니까?", "YES", "NO", _index => {
				if (_index == 0) {
					selectMenu = MENU.Story_Delete;
					// The index is cast directly, so the caller's value must match a
					// STORY_DIFFICULT member.
					difficult = (STORY_DIFFICULT)index;
					Fader.Instance.FadeOut(OnEndFadeOut);
				} else {
					SwitchMenuPanel(true);
				}
			});
		} else {
			selectMenu = MENU.Story_New;
			difficult = (STORY_DIFFICULT)index;
			Fader.Instance.FadeOut(OnEndFadeOut);
		}
	}

	public void PlayStoryContinue()
	{
		if (storyBundle.value.isStoryData) {
			selectMenu = MENU.Continue;
			SwitchMenuPanel(false);
			Fader.Instance.FadeOut(OnEndFadeOut);
		}
	}

	public void PlayNormalMode()
	{
		selectMenu = MENU.Normal;
		SwitchMenuPanel(false);
		Fader.Instance.FadeOut(OnEndFadeOut);
	}

	public void OpenOption()
	{
		SwitchMenuPanel(false);
		Option.Show(Option.SCENE.Title, OnCloseOption);
    }

	public void OpenCredit()
	{
		SwitchMenuPanel(false);
		developWindow.gameObject.SetActive(true);
	}

	public void OnCloseCredit()
	{
		SwitchMenuPanel(true);
	}

	private void OnCloseOption(string command)
	{
		// The "timming" command leaves for the timing scene and records Title as the scene to
		// return to. Any other command just restores the menus.
		if (command == "timming") {
			Fader.Instance.FadeOut(() => {
				TimmingGuide.beforeScene = "Title";
				SceneManager.LoadScene("Timming");
            });
        } else {
			SwitchMenuPanel(true);
		}
	}

	public void ExitGame()
	{
		// The GoodBye achievement is checked before the fade, which can show the popup that
		// ExitArchivement waits for.
		BundlePackage.archivement.OnCheck(ARCHIVEMENT.GoodBye, true);
		selectMenu = MENU.Exit;
		SwitchMenuPanel(false);
		Fader.Instance.FadeOut(OnEndFadeOut);
	}
}
