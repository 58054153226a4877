/*
 * Persistent singleton that loads the game's bundles and save data, then hands off to the first
 * scene. Awake prepares the resource and setting bundles. StartInitialize asks MusicDB for the
 * playable songs, and its completion callback OnEndLoadData does the rest: it sorts the songs,
 * initializes the remaining save bundles, deletes a save folder under the data path if one exists
 * and re-saves the loaded data, then starts the scene change. Each bundle's loaded value is
 * mirrored into a public static field so other scripts can read it without a reference to this
 * object; a field stays null until its Init has run.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using System.IO;
using System.Linq;
using System.Collections;

public class BundlePackage : Singleton<BundlePackage>
{
    /// <summary>
    /// Set in Awake and read on quit to measure session play time.
    /// </summary>
    private DateTime startTime;

    [SerializeField]
    protected ResourceBundle _resourceBundle;
    [SerializeField]
    protected ClosetBundle _userClosetBundle;
	[SerializeField]
	private ArchivementBundle _archivementBundle;
    [SerializeField]
    private UserRecordBundle _userRecordBundle;
    [SerializeField]
    private StoryBundle _storyBundle;
    [SerializeField]
    private SettingBundle _settingBundle;
    [SerializeField]
    protected UserBundle _userBundle;

    /// <summary>
    /// Static mirrors of the serialized bundles. resourceBundle and setting are filled in Awake and
    /// the rest only in OnEndLoadData; story holds the bundle itself rather than its value.
    /// </summary>
    public static ResourceBundle resourceBundle;
    public static Closet closet;
    public static Archivement archivement;
    public static UserRecord userRecord;
    public static StoryBundle story;
    public static Setting setting;
    public static User user;
    /// <summary>
    /// 플레이 가능한 모든 곡
    /// </summary>
    public static PlayMusicBundle[] allBundles;

	protected void Awake()
	{
        base.Awake();
        startTime = DateTime.Now;

        // 리소스 번들
        _resourceBundle.Init();
        resourceBundle = _resourceBundle;

        // 세팅 번들
        _settingBundle.Init(Paths.KEY_SAVE_SETTING, Paths.SAVE_SETTING);
        setting = _settingBundle.value;
    }

	protected void Start()
    {
        // Re-initializes InputPressed every time a scene finishes loading; with DontDestroyOnLoad
        // below, this one object keeps input set up across scene changes.
        SceneManager.sceneLoaded += (s, m) =>
        {
            InputPressed.Init();
        };

        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// 게임 시작 전에 필요한 세팅 데이터를 초기화 합니다.
    /// </summary>
    /// <param name="onProgress"></param>
    public void StartInitialize(Action<float, bool> onProgress)
    {
        // 플레이 가능한 곡 리스트(숨겨진 곡 포함 = 로컬 포함) (1)
        MusicDB.LoadPlaybundles(OnEndLoadData, onProgress);
    }

    private void OnEndLoadData(PlayMusicBundle[] _bundles)
    {
        // 앨범별로 정렬하기
        allBundles = _bundles.OrderBy(b => b.info.musicCategory).ThenBy(b => b.rootFileName).ToArray();

        void InitBundle()
        {
            _userRecordBundle.Init(Paths.KEY_SAVE_RECORD, Paths.SAVE_RECORD);
            userRecord = _userRecordBundle.value;

            // 유저 데이터 초기화 (1)
            _userClosetBundle.Init(Paths.KEY_SAVE_CLOSET, Paths.SAVE_CLOSET);
            closet = _userClosetBundle.value;

            _storyBundle.Init(Paths.KEY_SAVE_STORY, Paths.SAVE_STORY);
            story = _storyBundle;

            _archivementBundle.Init(Paths.KEY_SAVE_ARCHIVEMENT, Paths.SAVE_ARCHIVE);
            archivement = _archivementBundle.value;

            _userBundle.Init(Paths.KEY_SAVE_USER, Paths.SAVE_USER);
            user = _userBundle.value;
        }

        bool ClearSaveFolder()
        {
            // The folder lives under Application.dataPath; if it is absent nothing is deleted and
            // false is returned, so no re-save happens.
            var path = Path.Combine(Application.dataPath, Paths.FOLDER_SAVE_DATA);

            if(Directory.Exists(path))
            {
                Directory.Delete(path, true);
                PlayerPrefs.DeleteAll();
                return true;
            }
            return false;
        }

        void UploadLocalSave()
        {
            closet.Save();
            archivement.Save();
            userRecord.Save();
            story.SaveStory();
            setting.Save();
            user.Save();
        }

        // InitBundle must run before ClearSaveFolder, which deletes the folder and all
        // PlayerPrefs; UploadLocalSave can then write back only what the Init calls already hold
        // in memory.
        InitBundle();

        if (ClearSaveFolder())
            UploadLocalSave();

        StartCoroutine(StartGame());
    }

    #region Utility

    /// <summary>
    /// Calls ExportSaveFile on the six save bundles; the resource bundle is not exported.
    /// </summary>
    public void ExportSaveData()
    {
        _userRecordBundle.ExportSaveFile();
        _userClosetBundle.ExportSaveFile();
        _storyBundle.ExportSaveFile();
        _archivementBundle.ExportSaveFile();
        _settingBundle.ExportSaveFile();
        _userBundle.ExportSaveFile();
    }

    #endregion

    private IEnumerator StartGame()
	{
        yield return new WaitForSeconds(0.2f);

        // 게임 화면으로
        Singleton<Fader>.Instance.FadeOut(() =>
        {
            // Gift loads only when some bundle has root file name "BINGO" and the PlayerPrefs key
            // GIFT_BINGO is 0 or missing (GetInt defaults to 0); otherwise Title loads.
            if (allBundles.Count(b => b.rootFileName == "BINGO") > 0 && PlayerPrefs.GetInt("GIFT_BINGO", 0) == 0)
            {
                SceneManager.LoadSceneAsync("Gift");
            }
            else
            {
                SceneManager.LoadSceneAsync("Title");
            }
        });
    }

	protected void OnApplicationFocus(bool focus)
	{
        // The cursor is hidden and locked while the window has focus, and shown and released when
        // focus is lost.
        Cursor.visible = !focus;
        Cursor.lockState = focus ? CursorLockMode.Locked : CursorLockMode.None;
    }

    protected void OnApplicationQuit()
	{
        // userRecord stays null if the app quits before OnEndLoadData ran, so no time is recorded
        // then. The cast truncates, e.g. 90.8 seconds records 90.
        if(userRecord != null)
        {
            userRecord.OnPlayTimeRecord((int)(DateTime.Now - startTime).TotalSeconds);
        }
	}
}
