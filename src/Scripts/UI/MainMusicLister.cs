/*
 * Drives the main song-select screen: it builds a filtered and sorted song list per category,
 * shows it through a fixed ring of recycled bars that scroll smoothly, and turns keyboard input
 * into selection, mode, category, favourite, panel and play actions. Start restores the last
 * played song, builds the list with OnUpdateMusicList and must do that before OnUpdateModeSetting,
 * because the latter reads selectBar. Every per-frame step in Update pauses while a game is
 * starting, the tutorial or a window is shown, or the random-level panel is open. The fields
 * destination, moveSpeed and beforeLocal are shared between the input handlers that set a scroll
 * target and SortMusicBar, which animates toward it and recycles bars. OnPlayMusic records the
 * choice, picks a song for the random entry while avoiding recent picks, saves the record and
 * hands the bundle to PlayMusic.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Lordetra;

public class MainMusicLister : MusicSelectRoot
{
    [Header("Scrolling")]
    [SerializeField] private RectTransform barRect = null;
    /// <summary>
    /// Visible viewport; only its height is read, in IsInside, to decide when a bar has scrolled
    /// out of view.
    /// </summary>
    [SerializeField] private RectTransform viewRect = null;
    [SerializeField] private CustomSlider slider = null;
    /// <summary>
    /// Fixed pool of bars reused for the whole list; OnUpdateMusicList and BarSelect assume at
    /// least five, since bar 4 is selected after each rebuild.
    /// </summary>
    [SerializeField] private MainMusicBar[] bars = null;
    /// <summary>
    /// Indexed by the integer value of NORMAL_CATEGORY, so its order must follow that enum from
    /// Favority to New.
    /// </summary>
    [SerializeField] private MainCategory[] categorys = null;

    [Header("Main")]
    [SerializeField] private StoryTutorial normalTutorial = null;
    [SerializeField] private MainRandomLevel randomLevel = null;
    [SerializeField] private ClosetManager closetManager = null;
    [SerializeField] private EquipManager equipManager = null;

    [Header("TopMenu")]
    [SerializeField] private MainSort sortManager = null;
    [SerializeField] private IconManager iconManager = null;
    [SerializeField] private TMPro.TMP_Text sortText = null;

    [Header("Audio")]
    [SerializeField] private AudioSource previewAudio = null;

    /// <summary>
    /// Height margin used by IsInside: a bar counts as visible until it is more than this far above
    /// the viewport top.
    /// </summary>
    float cellSize = 75f;
    /// <summary>
    /// Vertical distance between neighbouring bars; each scroll step and each recycled bar moves by
    /// exactly this amount.
    /// </summary>
    float barOffset = 85f;

    /// <summary>
    /// Target local position for barRect; each up or down press shifts it by one barOffset and
    /// SortMusicBar eases toward it.
    /// </summary>
    private Vector3 destination = Vector3.zero;

    /// <summary>
    /// Current filtered and sorted list; bars map into it by index and wrap around at both ends.
    /// </summary>
    private MainMusicBundle[] categoryBundles;

    /// <summary>
    /// Countdown before the preview video of a newly selected song starts, so fast scrolling does
    /// not start a video per step.
    /// </summary>
    float changeVideoDelay = 0f;

    private bool isPlayGame;
    private bool isShowTutorial;

    /// <summary>
    /// One-shot selection request read and cleared by OnUpdateMusicList to choose which entry lands
    /// on the selected bar.
    /// </summary>
    private MainMusicBundle primarySelectedBundle;

    private NORMAL_CATEGORY currentCategory;
    /// <summary>
    /// Mode the player last chose; BarSelect tries it first on each newly selected song, so it
    /// carries across songs.
    /// </summary>
    private MODE currentMode;

    private MainMusicBar selectBar;

    /// <summary>
    /// Scroll speed factor, set to the remaining distance at each press; SortMusicBar multiplies it
    /// by 20 per second.
    /// </summary>
    float moveSpeed = 0f;

    /// <summary>
    /// Handle of the running fade coroutine, kept so a new F9 or F10 press can stop the old fade
    /// before starting another.
    /// </summary>
    Coroutine coFadeOutBGM;
    float originVolumn;

    /// <summary>
    /// Set by BarSelect and cleared in Update once changeVideoDelay runs out and the preview video
    /// starts.
    /// </summary>
    bool isChangedMusic;
    /// <summary>
    /// Bar rect position from the previous frame, compared in SortMusicBar to tell which direction
    /// the list is moving.
    /// </summary>
    Vector3 beforeLocal;

    private void Start()
    {
        // Restores the last played category, song and mode; any failure, such as First finding no
        // match, is swallowed and leaves primarySelectedBundle null, so the list then opens at its
        // first entry.
        void InitLastMusic()
        {
            if (!string.IsNullOrEmpty(BundlePackage.userRecord.lastSelected.musicName))
            {
                try
                {
                    var last = BundlePackage.userRecord.lastSelected;
                    currentCategory = last.category;
                    categoryBundles = SearchBundles(currentCategory);
                    primarySelectedBundle = categoryBundles.Where(b => b.Predicate(last)).First();
                    primarySelectedBundle.ChangeMode(last.mode);
                }
                catch (Exception)
                {
                }
            }
        }

        try
        {
            // Default category, used when no last selection exists; InitLastMusic may overwrite
            // it.
            currentCategory = NORMAL_CATEGORY.All;
            AudioManager.Instance.SwitchMute(true);
            sceneName = "Main";

            BundlePackage.closet.Load();

            Singleton<UserInfo>.Instance.Setup();

            InitLastMusic();

            // Must run before OnUpdateModeSetting, which dereferences selectBar set by the
            // BarSelect call inside this rebuild.
            OnUpdateMusicList();
            OnUpdateModeSetting();

            // A zero change applies the stored speed without altering it, through the base class.
            OnChangeSpeed(0f);

            StartCoroutine(CheckAFK());

            StartCoroutine(IEStart());
        }
        catch (Exception)
        {
            AudioManager.Instance.PlaySe(AudioManager.SE.Locked, false);
            Singleton<Popup>.Instance.Show("음악 파일에 이상이 있습니다.\n게임을 종료합니다.");

            Invoke(nameof(ErrorQuit), 2f);
        }
    }

    /// <summary>
    /// Refreshes the info panel for the selected song and redraws every bar with its current
    /// bundle, passing false as Setup's second argument where list rebuilds pass true.
    /// </summary>
    public void OnUpdateModeSetting()
    {
        musicInfo.SetupMusicInfo(selectBar.bundle);

        for (int i = 0; i < bars.Length; i++)
        {
            bars[i].Setup(bars[i].bundle, false);
        }
    }

    /// <summary>
    /// The half-second wait lets the screen settle before fading in; the tutorial runs only if its
    /// Normal flag is not yet set.
    /// </summary>
    IEnumerator IEStart()
    {
        yield return new WaitForSeconds(0.5f);

        Singleton<Fader>.Instance.FadeIn();

        if (!BundlePackage.user.IsTutorial(TUTORIAL.Normal))
        {
            yield return new WaitForSeconds(0.7f);

            yield return StartCoroutine(IETutorial());
        }
    }

    private void ErrorQuit()
    {
        Application.Quit();
    }

    /// <summary>
    /// Blocks Update through isShowTutorial until the tutorial's completion callback clears it,
    /// then saves the user record so tutorial progress persists.
    /// </summary>
    private IEnumerator IETutorial()
    {
        Windows.OpenWindow(gameObject);

        normalTutorial.gameObject.SetActive(true);
        isShowTutorial = true;
        normalTutorial.OnStartTutorial(() =>
        {
            isShowTutorial = false;
        });

        while (isShowTutorial)
        {
            yield return null;
        }

        BundlePackage.userRecord.Save();

        isShowTutorial = false;
        Windows.CloseWindow(gameObject);
    }

    /// <summary>
    /// Called by tutorial steps; only steps 2, 4, 5 and 6 open or close the closet and equip
    /// panels, and any other index does nothing.
    /// </summary>
    public void TutorialEvent(int index)
    {
        switch (index)
        {
            case 2:
                closetManager.OnOpenCloset();
                break;
            case 4:
                closetManager.OnCloseCloset();
                break;
            case 5:
                equipManager.OnOpenEquip();
                break;
            case 6:
                equipManager.OnCloseEquip();
                break;
        }
    }

    private void Update()
    {
        if (isPlayGame || isShowTutorial || Windows.isShowing || randomLevel.gameObject.activeSelf)
        {
            return;
        }

        // Input runs before scrolling so a new destination set this frame is already animated in
        // the same frame.
        UserInputKey();

        SortMusicBar();

        // BarSelect resets the delay to 0.35 seconds on every selection, so the video plays only
        // after the selection stays put that long; five presses 0.1 seconds apart start one video
        // about 0.35 seconds after the last press.
        if (isChangedMusic)
        {
            if((changeVideoDelay -= Time.deltaTime) <= 0)
            {
                isChangedMusic = false;
                changeVideoDelay = 0.35f;
                PlayVideo(selectBar.bundle.previewUrl);
            }
        }
    }

    /// <summary>
    /// Builds the list for a category with the saved sort type: filter by category, wrap each song,
    /// then order. Sort types that work per song order whole songs; level and Minsu sorts expand
    /// each song into one entry per active mode so every chart is placed by its own level. An
    /// unrecognised sort type yields an empty array, which OnUpdateMusicList treats as no results.
    /// </summary>
    private MainMusicBundle[] SearchBundles(NORMAL_CATEGORY category)
    {
        SORTER sorter = BundlePackage.setting.sortType;
        sorter.ToText();

        PlayMusicBundle[] bundles;
        switch (category)
        {
            case NORMAL_CATEGORY.Favority:
                bundles = BundlePackage.allBundles.Where(b => BundlePackage.userRecord.IsFavority(b.rootFileName)).ToArray();
                break;
            case NORMAL_CATEGORY.Isedol:
                // Relies on MUSIC_CATEGORY declaring INE through INTERVIEW as one contiguous range
                // of values.
                bundles = BundlePackage.allBundles.Where(b => MUSIC_CATEGORY.INE <= b.info.musicCategory && b.info.musicCategory <= MUSIC_CATEGORY.INTERVIEW).ToArray();
                break;
            case NORMAL_CATEGORY.Wakgood:
                bundles = BundlePackage.allBundles.Where(b => b.info.musicCategory == MUSIC_CATEGORY.WAKGOOD).ToArray();
                break;
            case NORMAL_CATEGORY.Waktaverse:
                bundles = BundlePackage.allBundles.Where(b => b.info.musicCategory == MUSIC_CATEGORY.WAKTAVERSE).ToArray();
                break;
            case NORMAL_CATEGORY.Remix:
                bundles = BundlePackage.allBundles.Where(b => b.info.musicCategory == MUSIC_CATEGORY.REMIX).ToArray();
                break;
            case NORMAL_CATEGORY.Short:
                bundles = BundlePackage.allBundles.Where(b => b.info.musicCategory == MUSIC_CATEGORY.Short).ToArray();
                break;
            case NORMAL_CATEGORY.New:
                // A song is new when its trimmed version text equals the current music version; a
                // song with no version never matches.
                bundles = BundlePackage.allBundles.Where(b => b.info.version?.Trim() == DALTENIA.Version.VersionBundle.musicVersion.ToString().Trim()).ToArray();
                break;
            default:
                // All and any unlisted category take every song except the random entry, which is
                // added back at the front below for All only.
                bundles = BundlePackage.allBundles.Where(b => !b.isRandom).ToArray();
                break;
        }

        var bundlesEnum = bundles.Select(b => new MainMusicBundle(b));

        List<MainMusicBundle> musicAggregator;
        switch (sorter)
        {
            case SORTER.DEFAULT_UP:
                musicAggregator = bundlesEnum.ToList();
                break;
            case SORTER.NAME_UP:
                musicAggregator = bundlesEnum.OrderBy(b => b.title).ToList();
                break;
            case SORTER.BPM_UP:
                musicAggregator = bundlesEnum.OrderBy(b => b.bpm).ToList();
                break;
            case SORTER.TIME_UP:
                musicAggregator = bundlesEnum.OrderBy(b => b.time).ToList();
                break;
            case SORTER.STORY_UP:
                // Story sort types filter to story songs and keep the source order rather than
                // sorting.
                musicAggregator = bundlesEnum.Where(b => b.isStory).ToList();
                break;
            case SORTER.MADE_UP:
                musicAggregator = bundlesEnum.OrderBy(b => b.made).ToList();
                break;
            case SORTER.DEFAULT_DOWN:
                musicAggregator = bundlesEnum.Reverse().ToList();
                break;
            case SORTER.NAME_DOWN:
                musicAggregator = bundlesEnum.OrderByDescending(b => b.title).ToList();
                break;
            case SORTER.BPM_DOWN:
                musicAggregator = bundlesEnum.OrderByDescending(b => b.bpm).ToList();
                break;
            case SORTER.TIME_DOWN:
                musicAggregator = bundlesEnum.OrderByDescending(b => b.time).ToList();
                break;
            case SORTER.STORY_DOWN:
                musicAggregator = bundlesEnum.Where(b => b.isStory).Reverse().ToList();
                break;
            case SORTER.MADE_DOWN:
                musicAggregator = bundlesEnum.OrderByDescending(b => b.made).ToList();
                break;
            default:
                musicAggregator = null;
                break;
        }

        // 당연히도 모드로 컨텐츠를 늘려서 만드는것으로 해야 정렬할 범위가 한정됩니다.
        if (musicAggregator == null)
        {
            List<MainMusicBundleAlone> bundleModes = new List<MainMusicBundleAlone>();
            foreach (var bundle in bundles)
            {
                foreach (var mode in bundle.ActiveModes)
                {
                    bundleModes.Add(new MainMusicBundleAlone(bundle, mode));
                }
            }

            switch (sorter)
            {
                case SORTER.LEVEL_UP:
                    // Ties fall through level, mode, bpm and time; OfType keeps only entries that
                    // are MainMusicBundle instances.
                    musicAggregator = bundleModes.OrderBy(b => b.Level).ThenBy(b => b.LevelMode)
                        .ThenBy(b => b.bpm).ThenBy(b => b.time).ThenBy(b => b.time).OfType<MainMusicBundle>().ToList();
                    break;
                case SORTER.LEVEL_DOWN:
                    musicAggregator = bundleModes.OrderBy(b => b.Level).ThenBy(b => b.LevelMode)
                        .ThenBy(b => b.bpm).ThenBy(b => b.time).ThenBy(b => b.time).OfType<MainMusicBundle>().Reverse().ToList();
                    break;
                case SORTER.MINSU_UP:
                    // Keeps only entries whose mode is Minsu, ordered the same way as the level
                    // sort.
                    musicAggregator = bundleModes.Where(b => b.ContainsMode(MODE.Minsu)).OrderBy(b => b.Level).ThenBy(b => b.LevelMode)
                        .ThenBy(b => b.bpm).ThenBy(b => b.time).ThenBy(b => b.time).OfType<MainMusicBundle>().ToList();
                    break;
                case SORTER.MINSU_DOWN:
                    musicAggregator = bundleModes.Where(b => b.ContainsMode(MODE.Minsu)).OrderBy(b => b.Level).ThenBy(b => b.LevelMode)
                        .ThenBy(b => b.bpm).ThenBy(b => b.time).ThenBy(b => b.time).OfType<MainMusicBundle>().Reverse().ToList();
                    break;
            }
        }

        if (musicAggregator == null)
        {
            return new MainMusicBundle[0];
        }

        if (category == NORMAL_CATEGORY.All)
        {
            // The random entry always sits at index 0 of the All list, so it is the first entry
            // reached after the list wraps.
            musicAggregator.Insert(0, new MainMusicBundle(BundlePackage.allBundles.Finder(b => b.isRandom)));
        }

        return musicAggregator.ToArray();
    }

    /// <summary>
    /// Rebuilds the list and resets the bar ring so the requested entry sits on bar 4, the fifth
    /// bar, which then becomes selected; an empty result shows a popup and falls back to All.
    /// </summary>
    private void OnUpdateMusicList()
    {
        categoryBundles = SearchBundles(currentCategory);

        if (categoryBundles.Length == 0)
        {
            Singleton<SystemPopup>.Instance.Show("검색 결과가 없습니다.");

            currentCategory = NORMAL_CATEGORY.All;
            categoryBundles = SearchBundles(currentCategory);
        }

        int index = 0;

        if (primarySelectedBundle != null)
        {
            // Predicate matching means the equal entry in the rebuilt list is found even though a
            // new wrapper was created for it.
            index = Array.FindIndex(categoryBundles, b => b.Predicate(primarySelectedBundle));
            currentMode = primarySelectedBundle.mode;
            primarySelectedBundle = null;
        }

        // Step back four places with wrap so bar 0 starts four entries before the target; with 10
        // entries and target 2, index becomes 8 and bars 0 to 4 get entries 8, 9, 0, 1 and 2.
        for (int i = 0; i < 4; i++)
        {
            --index;
            if (index < 0) index = categoryBundles.Length - 1;
        }

        categorys[(int)currentCategory].OnSelectCategory();

        // Resetting position, previous position and destination together cancels any scroll still
        // in progress so SortMusicBar does nothing until the next press.
        barRect.localPosition = Vector3.zero;
        beforeLocal = barRect.localPosition;
        destination = Vector3.zero;

        for (int i = 0; i < bars.Length; i++)
        {
            bars[i].rect.localPosition = new Vector3(0f, -barOffset * i);
            // With fewer entries than bars the wrap repeats entries across bars; IndexOf elsewhere
            // then finds the first copy.
            bars[i].Setup(categoryBundles[index], true);

            ++index;
            if (index >= categoryBundles.Length) index = 0;
        }

        BarSelect(4);
        InitCategory();
    }

    /// <summary>
    /// Updates the sort label and re-evaluates which categories are locked, running a full search
    /// for each of the eight categories.
    /// </summary>
    private void InitCategory()
    {
        sortText.text = $"{BundlePackage.setting.sortType.ToText()} ({(BundlePackage.setting.sortOrder ? "A to Z" : "Z to A")})";

        // Indexed by the integer value of each NORMAL_CATEGORY, in the same order as categorys.
        string[] texts = { "즐겨찾기", "전체", "이세돌", "우왁굳", "왁타버스", "팬메이드", "쇼츠", "신규" };

        for (NORMAL_CATEGORY i = NORMAL_CATEGORY.Favority; i <= NORMAL_CATEGORY.New; i++)
        {
            categorys[(int)i].Setup(texts[(int)i]);
            categorys[(int)i].SwitchLock(SearchBundles(i).Length == 0);
        }
    }

    private void UserInputKey()
    {
        if (isLockInput)
        {
            return;
        }

        // With no key held nothing below can trigger, including held-key repeats from
        // InputPressed.
        if(!Input.anyKey)
        {
            return;
        }

        // The else-if chain handles one action per frame, and earlier branches win when several
        // keys are pressed together.
        if (Input.GetKeyDown(KeyCode.Return))
        {
            OnPlayMusic();
        }
        else if (Input.GetKeyDown(KeyCode.LeftArrow))
        {
            OnModeLeft();
        }
        else if (Input.GetKeyDown(KeyCode.RightArrow))
        {
            OnModeRight();
        }
        else if (Input.GetKeyDown(KeyCode.LeftBracket))
        {
            OnCategoryMove(true);
        }
        else if (Input.GetKeyDown(KeyCode.RightBracket))
        {
            OnCategoryMove(false);
        }
        //튜토리얼 버튼을 누르면 튜토리얼을 볼수 있음
        else if (Input.GetKeyDown(KeyCode.F1))
        {
            StartCoroutine(IETutorial());
            AudioManager.Instance.PlaySe(AudioManager.SE.ConfirmButton, false);
            return;
        }
        //원본 영상 버튼
        else if (Input.GetKeyDown(KeyCode.F2))
        {
            AudioManager.Instance.PlaySe(AudioManager.SE.ConfirmButton, false);

            string url = selectBar.bundle.url;

            if (string.IsNullOrEmpty(url))
            {
                Singleton<Popup>.Instance.Show($"동영상이 존재하지 않습니다.");
            }
            else
            {
                // Button index 0 is the first button, the only answer that opens the link.
                Singleton<Popup>.Instance.Show($"원본 영상을 볼까요?", "예", "아니오", (index) =>
                {
                    if (index == 0)
                    {
                        Application.OpenURL(url);
                    }
                });
            }
            return;
        }
        else if (Input.GetKey(KeyCode.Alpha1) || Input.GetKey(KeyCode.Alpha2))
        {
            // Alpha keys use GetKey, so InputPressed decides when a held key repeats; 1 lowers the
            // speed by one step and 2 raises it.
            switch (InputPressed.UpdateSpeed())
            {
                case KeyCode.Alpha1:
                    OnChangeSpeed(-1f);
                    break;
                case KeyCode.Alpha2:
                    OnChangeSpeed(1f);
                    break;
            }
        }
        else if (Input.GetKeyDown(KeyCode.LeftControl) || Input.GetKeyDown(KeyCode.RightControl))
        {
            closetManager.OnOpenCloset();
        }
        else if (Input.GetKeyDown(KeyCode.Space) || Input.GetKeyDown(KeyCode.Space))
        {
            equipManager.OnOpenEquip();
        }
        else if (Input.GetKeyDown(KeyCode.F4))
        {
            ShowSortPanel();
        }
        else if (Input.GetKeyDown(KeyCode.F8))
        {
            // The random entry has no song of its own to mark as favourite.
            if (!selectBar.bundle.isRandom)
            {
                InputFavorityKey();
            }
        }
        else if (Input.GetKeyDown(KeyCode.F9))
        {
            // Only one of the achievement and shop scenes may be open; the static flag set below
            // blocks a second load until it is cleared.
            if (ArchiveBase.isShowArchivement || ShopBase.isShowShop)
            {
                return;
            }

            SceneManager.LoadSceneAsync("Archivement", LoadSceneMode.Additive);
            ArchiveBase.isShowArchivement = true;

            if (coFadeOutBGM != null)
            {
                StopCoroutine(coFadeOutBGM);
            }
            // The new fade first silences the preview, then waits for both scenes to close before
            // restoring the volume.
            coFadeOutBGM = StartCoroutine(FadeOutBGM());
        }
        else if (Input.GetKeyDown(KeyCode.F10))
        {
            if (ArchiveBase.isShowArchivement || ShopBase.isShowShop)
            {
                return;
            }

            SceneManager.LoadSceneAsync("Shop", LoadSceneMode.Additive);
            ShopBase.isShowShop = true;

            if (coFadeOutBGM != null)
            {
                StopCoroutine(coFadeOutBGM);
            }
            coFadeOutBGM = StartCoroutine(FadeOutBGM());
        }
        else if (Input.GetKeyDown(KeyCode.F11))
        {
            iconManager.Open(ICON_TYPE.ICON);
        }
        else if (Input.GetKeyDown(KeyCode.PageUp))
        {
            // Jumps nine entries back with wrap; with 20 entries and the selection at 3, the new
            // selection is 14. The list is rebuilt so that entry lands on bar 4.
            int index = Array.IndexOf(categoryBundles, selectBar.bundle);

            for (int i = 0; i < 9; i++)
            {
                --index;
                if (index < 0) index = categoryBundles.Length - 1;
            }
            
            primarySelectedBundle = categoryBundles[index];
            OnUpdateMusicList();
        }
        else if (Input.GetKeyDown(KeyCode.PageDown))
        {
            int index = Array.IndexOf(categoryBundles, selectBar.bundle);

            for (int i = 0; i < 9; i++)
            {
                ++index;
                if (index >= categoryBundles.Length) index = 0;
            }

            primarySelectedBundle = categoryBundles[index];
            OnUpdateMusicList();
        }
        else if (Input.GetKeyDown(KeyCode.LeftShift) || Input.GetKeyDown(KeyCode.RightShift))
        {
            if (selectBar.bundle.isRandom)
            {
                randomLevel.gameObject.SetActive(true);
                AudioManager.Instance.PlaySe(AudioManager.SE.ConfirmButton, false);
            }
        }
        else
        {
            // Arrow keys go through InputPressed with held-key repeat, and each accepted step
            // moves the list by one bar.
            switch (InputPressed.UpdateArrow(true, false))
            {
                case KeyCode.UpArrow:
                    OnListUp();
                    break;
                case KeyCode.DownArrow:
                    OnListDown();
                    break;
            }
        }
    }

    /// <summary>
    /// The toggle returns the new favourite state; in the Favority category the list itself
    /// changes, so it is rebuilt around the entry before the current one.
    /// </summary>
    private void InputFavorityKey()
    {
        bool isFavority = BundlePackage.userRecord.SwitchFavority(selectBar.bundle.rootFileName);

        if (currentCategory == NORMAL_CATEGORY.Favority)
        {
            // With only one favourite left, no neighbour exists; the rebuild then finds no results
            // and falls back to All.
            if (categoryBundles.Length > 1)
            {
                int index = Array.IndexOf(categoryBundles, selectBar.bundle);
                --index;
                if (index < 0) index = categoryBundles.Length - 1;

                primarySelectedBundle = categoryBundles[index];
            }

            OnUpdateMusicList();
        }
        else
        {
            // Outside the favourites view only the bar icon changes, and InitCategory re-checks
            // whether the Favority category should be locked.
            selectBar.SwitchFavority(isFavority, true);
            InitCategory();
        }

        AudioManager.Instance.PlaySe(isFavority ? AudioManager.SE.Favority : AudioManager.SE.UnFavority, false);
    }

    private void ShowSortPanel()
    {
        // The callback rebuilds only when the sort setting changed; the rebuild then opens at the
        // list's first entry.
        sortManager.Open((isChanged) =>
        {
            if (isChanged) OnUpdateMusicList();
        });
    }

    IEnumerator FadeOutBGM()
    {
        // 되돌아오는 도중에 다시 시작하면 (멈춘 코루틴이 남아 있음) 처음 볼륨을 그대로 씀
        if (coFadeOutBGM == null)
            originVolumn = previewAudio.volume;
        // Fades at 1.2 volume units per second, so a volume of 0.6 reaches zero in about half a
        // second.
        while (previewAudio.volume > 0)
        {
            previewAudio.volume = Mathf.Clamp(previewAudio.volume - (Time.deltaTime * 1.2f), 0, originVolumn);
            yield return null;
        }

        // Holds the preview silent for as long as either scene's static flag stays set.
        while (ArchiveBase.isShowArchivement || ShopBase.isShowShop)
        {
            yield return null;
        }

        while (previewAudio.volume < originVolumn)
        {
            previewAudio.volume = Mathf.Clamp(previewAudio.volume + (Time.deltaTime * 1.2f), 0, originVolumn);
            yield return null;
        }

        // Cleared only after the full fade back, so a restart during the fade keeps the volume
        // captured by the first run.
        coFadeOutBGM = null;
    }

    /// <summary>
    /// Resets the idle timer on any key, mouse movement, lost focus or an open achievement or shop
    /// scene; after 180 idle seconds it reports the achievement once and ends.
    /// </summary>
    IEnumerator CheckAFK()
    {
        DateTime afkTime = DateTime.Now;
        Vector3 afkMousePos = Input.mousePosition;

        while (true)
        {
            if (Input.anyKey || Input.mousePosition != afkMousePos || !Application.isFocused
                || ArchiveBase.isShowArchivement || ShopBase.isShowShop)
            {
                afkTime = DateTime.Now;
                afkMousePos = Input.mousePosition;
            }

            if((DateTime.Now - afkTime).TotalSeconds >= 180)
            {
                BundlePackage.archivement.OnCheck(ARCHIVEMENT.AreYouThere, true);
                break;
            }

            yield return null;
        }
    }

    /// <summary>
    /// Moves the highlight to a bar and tries the remembered mode on its song, then starts the
    /// preview delay and updates the slider.
    /// </summary>
    private void BarSelect(int index)
    {
        selectBar?.DeSelected();

        selectBar = bars[index];

        // Tries at most four modes starting from currentMode, stepping up, or down when
        // currentMode is Minsu; going below zero wraps to Minsu. currentMode itself is not changed
        // here.
        MODE mode = currentMode;
        for (int i = 0; i < 4; i++)
        {
            if (selectBar.bundle.ChangeMode(mode))
            {
                break;
            }

            mode += currentMode == MODE.Minsu ? -1 : 1;
            if (mode < 0) mode = MODE.Minsu;
        }

        selectBar.Selected();
        SetupMusicInfo(selectBar.bundle);
        isChangedMusic = true;
        changeVideoDelay = 0.35f;

        // Slider position is the entry's index in the list over the list length; duplicated
        // entries map to their first index.
        slider.MoveSlider(Array.IndexOf(categoryBundles, selectBar.bundle), categoryBundles.Length);

        AudioManager.Instance.PlaySe(AudioManager.SE.SlideMove, false);
    }

    /// <summary>
    /// Steps through the categories with wrap, skipping locked ones, for at most as many tries as
    /// there are categories; the rebuild then opens at the first entry.
    /// </summary>
    private void OnCategoryMove(bool isLeft)
    {
        var min = NORMAL_CATEGORY.Favority;
        var max = NORMAL_CATEGORY.New;

        for (int i = 0; i < categorys.Length; i++)
        {
            currentCategory += isLeft ? -1 : 1;

            if(currentCategory < min || max < currentCategory)
            {
                currentCategory = isLeft ? max : min;
            }

            if (!categorys[(int)currentCategory].isLocked)
            {
                break;
            }
        }

        OnUpdateMusicList();
    }

    private void OnListDown()
    {
        // Moving the content up by one bar brings the next entry into the centre; the speed scales
        // with the remaining distance, so one press from rest is 85 units at 1700 per second,
        // about 0.05 seconds, and quick repeated presses speed up.
        destination += Vector3.up * barOffset;
        moveSpeed = Vector3.Distance(barRect.localPosition, destination);
        // Bar indices wrap because the bars are recycled in a ring, so the bar after the last one
        // is bar 0.
        int index = Array.IndexOf(bars, selectBar) + 1;

        if (index >= bars.Length)
        {
            index = 0;
        }

        BarSelect(index);
    }

    private void OnListUp()
    {
        destination += Vector3.down * barOffset;
        moveSpeed = Vector3.Distance(barRect.localPosition, destination);
        int index = Array.IndexOf(bars, selectBar) - 1;

        if (index < 0)
        {
            index = bars.Length - 1;
        }

        BarSelect(index);
    }

    private void OnModeLeft()
    {
        if (selectBar.bundle.isRandom)
        {
            return;
        }

        // ChangeMode with true moves to the previous available mode and returns false when none
        // exists, leaving everything unchanged; the chosen mode becomes the remembered one.
        if (selectBar.bundle.ChangeMode(true))
        {
            currentMode = selectBar.bundle.mode;
            SetupMusicInfo(selectBar.bundle);

            AudioManager.Instance.PlaySe(AudioManager.SE.SlideMove, false);
        }
    }

    private void OnModeRight()
    {
        if (selectBar.bundle.isRandom)
        {
            return;
        }

        // Same as OnModeLeft but toward the next available mode.
        if (selectBar.bundle.ChangeMode(false))
        {
            currentMode = selectBar.bundle.mode;
            SetupMusicInfo(selectBar.bundle);

            AudioManager.Instance.PlaySe(AudioManager.SE.SlideMove, false);
        }
    }

    /// <summary>
    /// Animates barRect toward destination and, when the bar on the trailing side leaves the view,
    /// moves it to the leading side and gives it the next or previous entry with wrap. At most one
    /// bar is recycled per frame.
    /// </summary>
    private void SortMusicBar()
    {
        if(barRect.localPosition != destination)
        {
            barRect.localPosition = Vector3.MoveTowards(barRect.localPosition, destination, moveSpeed * 20f * Time.deltaTime);
            // A higher y than last frame means the content moves up, so new entries are needed
            // below.
            bool isDown = barRect.localPosition.y > beforeLocal.y;

            // Ordered by world height, so First is the topmost bar and Last the bottom one.
            var list = bars.OrderByDescending(bar => bar.rect.position.y);

            if (!IsInside(isDown ? list.First().rect : list.Last().rect))
            {
                MainMusicBar topMusicBar = list.First();
                MainMusicBar bottomMusicBar = list.Last();

                if (isDown)
                {
                    int nextIndex = Array.IndexOf(categoryBundles, bottomMusicBar.bundle) + 1;
                    if (nextIndex >= categoryBundles.Length) nextIndex = 0;

                    topMusicBar.rect.localPosition = bottomMusicBar.rect.localPosition + Vector3.down * barOffset;
                    topMusicBar.Setup(categoryBundles[nextIndex], true);
                }
                else
                {
                    int nextIndex = Array.IndexOf(categoryBundles, topMusicBar.bundle) - 1;
                    if (nextIndex < 0) nextIndex = categoryBundles.Length - 1;

                    bottomMusicBar.rect.localPosition = topMusicBar.rect.localPosition + Vector3.up * barOffset;
                    bottomMusicBar.Setup(categoryBundles[nextIndex], true);
                }
                // Returning skips the update of beforeLocal, so the next frame measures direction
                // from the same earlier position and keeps recycling in the same direction.
                return;
            }
        }

        beforeLocal = barRect.localPosition;
    }

    /// <summary>
    /// Converts the viewport into bar-rect coordinates: with the rect at y 170 and a view height of
    /// 400, the view spans local y from -170 down to -570, and a bar counts as inside until it sits
    /// more than cellSize above -170 or below -570.
    /// </summary>
    private bool IsInside(RectTransform cell)
    {
        float upValue = -barRect.localPosition.y;
        float downValue = upValue - viewRect.sizeDelta.y;
        float cellPos = cell.localPosition.y;

        return (cellPos - cellSize <= upValue) && (cellPos >= downValue);
    }

    private void OnPlayMusic()
    {
        // Setting this stops all further input and scrolling in Update for the rest of this
        // screen.
        isPlayGame = true;

        selectBar.Play();

        BundlePackage.userRecord.lastSelected.musicName = selectBar.bundle.rootFileName;
        BundlePackage.userRecord.lastSelected.mode = selectBar.bundle.mode;
        BundlePackage.userRecord.lastSelected.category = currentCategory;

        if (!BundlePackage.user.isStoryMode)
        {
            BundlePackage.userRecord.OnRecordPlayCount(selectBar.bundle.Bundle, BundlePackage.closet.isPlusMode);
        }

        MainMusicBundle bundle = null;

        if (selectBar.bundle.isRandom)
        {
            try
            {
                // Takes the candidate songs inside the closet's random level range, then compares
                // them with the list of recently played random picks.
                var bundles = BundleHandler.Extract(BundlePackage.allBundles, BundlePackage.closet.RandomLevel.min, BundlePackage.closet.RandomLevel.max);
                var randomNames = bundles.Select(m => m.rootFileName).ToArray();
                var intersectNames = BundlePackage.userRecord.playedRandomList.Intersect(randomNames).ToArray();

                // When every candidate was played recently, their names are cleared from the
                // history so the pool refills; the most recent of them is re-added when more than
                // one existed, so it is not picked again right away.
                if(intersectNames.Length >= randomNames.Length)
                {
                    foreach (var fileName in intersectNames)
                    {
                        BundlePackage.userRecord.playedRandomList.Remove(fileName);
                    }

                    if(intersectNames.Length > 1)
                    {
                        BundlePackage.userRecord.playedRandomList.Add(intersectNames.Last());
                    }
                }

                bundles = bundles.Where(random => !BundlePackage.userRecord.playedRandomList.Contains(random.rootFileName)).ToList();

                // Makes 500 random swaps before the pick; an empty pool makes the indexing throw,
                // and the catch block then picks any song instead.
                for (int i = 0; i < 500; i++)
                {
                    int index = UnityEngine.Random.Range(0, bundles.Count);
                    int index2 = UnityEngine.Random.Range(0, bundles.Count);
                    var temp = bundles[index];
                    bundles[index] = bundles[index2];
                    bundles[index2] = temp;
                }

                var randomBundle = bundles[UnityEngine.Random.Range(0, bundles.Count)];
                var randomText = randomBundle.rootFileName;
                var randomMode = randomBundle.mode[UnityEngine.Random.Range(0, randomBundle.mode.Length)];

                // History keeps at most 20 names, dropping the oldest before adding the new one.
                if (BundlePackage.userRecord.playedRandomList.Count >= 20)
                {
                    BundlePackage.userRecord.playedRandomList.RemoveAt(0);
                }
                BundlePackage.userRecord.playedRandomList.Add(randomText);

                // Looks up the picked song and mode in the current list; if the list does not hold
                // it, First throws and the fallback below is used.
                bundle = categoryBundles.Where(b => b.rootFileName == randomText && b.ContainsMode(randomMode)).First();
                bundle.ChangeMode(randomMode);
            }
            catch
            {
                // Fallback for any failure: a uniformly random non-random song, played in the mode
                // shown on the random bar.
                var songs = BundlePackage.allBundles.Where(b => !b.isRandom).ToArray();
                bundle = new MainMusicBundle(songs[UnityEngine.Random.Range(0, songs.Length)]);
                bundle.ChangeMode(selectBar.bundle.mode);
            }

            musicInfo.SetupBackImage(bundle.album);
            NoteGenerator.isPlayRandomMusic = true;
        }
        else
        {
            bundle = selectBar.bundle;
            NoteGenerator.isPlayRandomMusic = false;
        }

        // Saves the record before leaving the scene, so the last selection, play count and random
        // history persist.
        BundlePackage.userRecord.Save();

        PlayMusic(bundle.Bundle);
    }
}
