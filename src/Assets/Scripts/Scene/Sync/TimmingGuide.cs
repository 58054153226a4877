/*
 * Drives the sync calibration scene: it plays one fixed chart in a loop, shows how early or late
 * each hit was, and lets the player change the user's SyncOffset and NoteOffset with hotkeys.
 * Awake builds the chart from encrypted JSON text assets and swaps in the gear for the closet
 * skin; Start picks the Enter prompt and action for the mode and runs ShowTutorial. isShowGuide
 * holds back IEPlayMusic and the judge-line display until the tutorial ends, and isHotkey opens
 * key input shortly after. When a playthrough ends, OnEndJudgement fades the music and calls
 * StartGenerator again, so the chart repeats until the player confirms with Enter.
 */
using System;
using System.Collections;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;

public class TimmingGuide : Generator
{
    public enum TIMMING
	{
        MusicSync,
        NoteSync,
        Demo,
	}

    /// <summary>
    /// Scene name loaded only by the Demo mode's Enter action; nothing in this class assigns it.
    /// </summary>
    public static string beforeScene;

    [Header("Text")]
    [SerializeField]
    private TMP_Text speedText;
    [SerializeField]
    private TMP_Text noteSyncText;
    [SerializeField]
    private TMP_Text musicSyncText;

    [Header("Sheet")]
    [SerializeField]
    private TextAsset infoFile;
    [SerializeField]
    private TextAsset sheetFile;

    [SerializeField]
    private AudioClip audioClip;

    [Header("Timming")]
    [SerializeField]
    protected OptionHandler handler;
    [SerializeField]
    protected GameObject offsetMilliPanel;
    [SerializeField]
    protected TMP_Text offsetMilliText;

    [Header("JudgeLine")]
    [SerializeField]
    private RectTransform realJudgeLine;

    /// <summary>
    /// Picks the mode, which decides whether offsets reset in Awake, which Enter prompt and action
    /// apply, whether the tutorial panel shows, and which hotkeys are read.
    /// </summary>
    [Header("Guide")]
    [SerializeField]
    private TIMMING tutorialType;
    [SerializeField]
    private StoryTutorial tutorialPanel;
    [SerializeField]
    private TimmingBGM bgm;
    [SerializeField]
    private Closet closet;
    [SerializeField]
    private GameObject tipPanel;
    [SerializeField]
    private GameObject nextGuide;

    /// <summary>
    /// Built once in Awake and reused by every StartGenerator call.
    /// </summary>
    protected MusicBundle bundle;

    /// <summary>
    /// 튜토리얼이라서 노래 출력을 방해를 줍니다.
    /// </summary>
    protected bool isShowGuide = false;
    /// <summary>
    /// 노트 생성 중이냐
    /// </summary>
    protected bool isGenerating = false;
    /// <summary>
    /// 타이밍이 끝났는지
    /// </summary>
    protected bool isEndSheet = false;
    /// <summary>
    /// 핫키 입력을 받을 수 있는지
    /// </summary>
    protected bool isHotkey = false;

    /// <summary>
    /// Prompt and action for the Enter popup, set in Start per mode; the action runs only when the
    /// popup's first button (index 0) is chosen.
    /// </summary>
    protected string enterMent = null;
    protected Action enterFunc = null;

    /// <summary>
    /// Running sum and count of hit offsets in milliseconds. They give the average shown in
    /// offsetMilliText and are reset at the start of each playthrough.
    /// </summary>
    private double totalMilliSec;
    private int hitCount;

    protected new void Awake()
    {
        base.Awake();
        // Both text assets are decrypted with CryptManager before JsonUtility parses them.
        var info = JsonUtility.FromJson<MusicInfo>(CryptManager.Decrypt(infoFile.text));
        var sheet = new MusicSheet(JsonUtility.FromJson<MusicSheet.SheetData>(CryptManager.Decrypt(sheetFile.text)));

        bundle = new PlayMusicBundle("Timming", "Timming", new MusicBundle.MusicPack(string.Empty, string.Empty), info, null, string.Empty, null, new MusicSheet[] { sheet });
        bundle.hiddenIndex = -1;

        bundle.audioClip = audioClip; // -> 타이밍용(오버라이딩)

        // The judge line and offset panel start hidden; ShowTutorial reveals the panel and
        // OnApplyChangeSync reveals the line later.
        realJudgeLine.gameObject.SetActive(false);
        offsetMilliPanel.gameObject.SetActive(false);

        // 캐릭터 이미지 보여줄 필요도 없지~
        closet.isShowCharacterImage = false;

        // The scene's default gear objects are replaced by the gear for the closet's skinID. The
        // new gear's buttons and judge lines are then wired to the base gear and the judgement.
        Destroy(gearBack.gameObject);
        Destroy(gearBase.gameObject);
        gearBack = Instantiate(BundlePackage.resourceBundle.GetGearBundle(closet.skinID).gearBasement, gearBackPivot);
        gearBase = Instantiate(BundlePackage.resourceBundle.GetGearBundle(closet.skinID).gearBase, gearBasePivot);
        gearBack.Setup(false);
        gearBack.SetupButtons(gearBase.GetGearButtons());
        judgement.SetupJudgeLine(gearBack.GetJudgeLines());

        if (tutorialType == TIMMING.MusicSync)
		{
            // Music sync mode always starts calibration with both offsets at zero; the other modes
            // keep the user's current values.
            BundlePackage.user.SyncOffset = 0;
            BundlePackage.user.NoteOffset = 0;
		}

        base.Awake();
    }

    protected new void Start()
    {
        // Raised before base.Start so IEPlayMusic waits and OnApplyChangeSync keeps realJudgeLine
        // hidden until ShowTutorial clears it.
        isShowGuide = true;
        base.Start();

        switch (tutorialType)
        {
            // Music and note sync confirmations both hide the whole root object and activate
            // nextGuide.
            case TIMMING.MusicSync:
                enterMent = "<size=105%><설정 완료></size>\n소리 싱크 조절이 잘 되었나요?";
                enterFunc = () =>
                {
                    transform.root.gameObject.SetActive(false);
                    nextGuide.SetActive(true);
                };
                break;
            case TIMMING.NoteSync:
                enterMent = "<size=105%><설정 완료></size>\n노트 싱크 조절이 잘 되었나요?";
                enterFunc = () =>
                {
                    transform.root.gameObject.SetActive(false);
                    nextGuide.SetActive(true);
                };
                break;
            // Demo confirmation hides the option handler and sets isEndSheet so Update stops, then
            // fades out to beforeScene.
            case TIMMING.Demo:
                enterMent = "<size=105%><설정 완료></size>\n싱크 조절을 종료할까요?";
                enterFunc = () =>
                {
                    handler.gameObject.SetActive(false);
                    isEndSheet = true;
                    Singleton<Fader>.Instance.FadeOut(() =>
                    {
                        SceneManager.LoadScene(beforeScene);
                    });
                };
                break;
            default:
                break;
        }

        StartCoroutine(ShowTutorial());
    }

    /// <summary>
    /// 타이밍 진행 전에 보여줄 튜토리얼
    /// </summary>
    /// <returns></returns>
    private IEnumerator ShowTutorial()
    {
        tipPanel.SetActive(false);
        bgm.OnFadeIn();
        // NoteSync and MusicSync always show the tutorial; Demo shows it only while the user lacks
        // TUTORIAL.TimmingEnd. Each wait polls once per frame until the panel's completion
        // callback sets isEnd.
        var isEnd = false;
        var isShowTutorial = false;

        // 최종전이 아닐때(싱크, 노트 싱크만 보여줌)
        if(tutorialType != TIMMING.Demo)
        {
            isShowTutorial = true;
            tutorialPanel.gameObject.SetActive(true);
            tutorialPanel.OnStartTutorial(() => isEnd = true);

            while (!isEnd)
                yield return null;
        }
        // 최종전일때
        else
        {
            // 튜토리얼을 처음볼 때만 보여줌
            if(!BundlePackage.user.IsTutorial(TUTORIAL.TimmingEnd))
			{
                isShowTutorial = true;
                tutorialPanel.gameObject.SetActive(true);
                tutorialPanel.OnStartTutorial(() => isEnd = true);
                while (!isEnd)
                    yield return null;
            }
        }

        offsetMilliPanel.SetActive(true);
        tipPanel.SetActive(true);

        bgm.OnFadeOut();

        // Clearing this releases IEPlayMusic and lets OnApplyChangeSync show the judge line.
        isShowGuide = false;
        
        // Hotkeys open 1 second later when no tutorial was shown, or 0.1 second later after one.
        if(!isShowTutorial)
		{
            yield return new WaitForSeconds(1f);
        }
		else
		{
            yield return new WaitForSeconds(0.1f);
        }

        isHotkey = true;
    }

	/// <summary>
	/// Runs through the base generator and again from IEEndJudgement after each playthrough; speed
	/// and sync are re-applied so texts and positions match the current offsets before IEPlayMusic
	/// starts.
	/// </summary>
	protected override void StartGenerator()
    {
        music.startDelayTime = 0f; // 게임에서 시작 대기 중에 나왔어도 0 부터
        SetupGenerator(bundle);
        OnApplyChangeSpeed();
        OnApplyChangeSync();
        SetPositionForce(); // 강제주입
        StartCoroutine(IEPlayMusic());
    }

    protected IEnumerator IEPlayMusic()
    {
        // Music is stopped first, then the coroutine holds until the guide closes. Notes are
        // handed to the Judgement singleton before isGenerating turns on, and the hit statistics
        // reset only after playback starts.
        music.OnStopMusic();
        while (isShowGuide)
            yield return null;
        yield return new WaitForSeconds(0.25f); // 페이드인 마무리 대기
        Singleton<Judgement>.Instance.SetupNote(noteList);
        isGenerating = true;
        SetPositionForce();
        music.OnPlayMusic();

        OnClearHitMilliSec();
    }

    /// <summary>
    /// 타이밍 작업이 끝났습니다.
    /// </summary>
    public void OnEndJudgement()
	{
        StartCoroutine(IEEndJudgement());
	}

    /// <summary>
    /// 타이밍 작업이 끝나면 노래 페이드 아웃 후 리스타트 한다.
    /// </summary>
    /// <returns></returns>
    private IEnumerator IEEndJudgement()
	{
        // Turning generation off first makes Update pin the notes with SetPositionForce while the
        // music fades.
        isGenerating = false;

        var time = 1f;
        while(true)
		{
            // time falls from 1 to 0 by each frame's deltaTime and is clamped, so the volume
            // reaches zero after about one second, e.g. about 60 frames at 60 fps.
            time = Mathf.Clamp(time - Time.deltaTime, 0, 1f);
            music.audio.volume = time;

            if (time <= 0)
                break;

            yield return null;
        }

        music.OnStopMusic();
        // Volume is restored after stopping so the next loop starts at full level.
        music.audio.volume = 1f;

        yield return new WaitForSeconds(0.5f);

        StartGenerator();
    }

    protected void Update()
    {
        // Nothing runs until music is set, nor after the Demo confirmation has set isEndSheet.
        if (!music.isSetMusic)
            return;

        if (isEndSheet)
            return;

        // Notes move only while generating with no window open; otherwise they are forced into
        // place each frame.
        if (isGenerating && !Windows.isShowing)
            UpdateMove();
        else
            SetPositionForce();

        ShowingNote();
        ChangeSpeed();

        if (!music.isSetMusic)
            return;

        if (Windows.isShowing)
            return;

        if (isEndSheet)
            return;

        // Hotkeys additionally need no open window, an unfinished sheet and isHotkey raised by
        // ShowTutorial.
        if (!isHotkey)
            return;

        OnTimmingHotkey();
    }

    /// <summary>
    /// Resets the totals and shows the prompt with zero average and zero current values.
    /// </summary>
    private void OnClearHitMilliSec()
    {
        totalMilliSec = 0;
        hitCount = 0;

        var stringBuilder = new StringBuilder();
        stringBuilder.AppendLine("오차값을 측정해봅시다");
        stringBuilder.AppendLine($"평균 : {0}밀리초");
        stringBuilder.AppendLine($"현재 : {0}밀리초");

        offsetMilliText.text = stringBuilder.ToString();
    }

    public void OnHitMilliText(JUDGE judge, double perfectMilliSec, double noteTime)
    {
        // Only non-negative judge values ordered before JUDGE.Miss count, so misses leave the
        // totals and text unchanged.
        if (-1 < (int)judge && (int)judge < (int)JUDGE.Miss)
        {
            // Offset is current time minus note time, rounded to whole milliseconds; a negative
            // value means the hit was early.
            var judgeTiming = Mathf.RoundToInt((float)(deltaCurrentMilliSec - noteTime));
            var absJudgeTiming = Mathf.Abs(judgeTiming);
            var isFast = judgeTiming < 0;

            hitCount++;
            totalMilliSec += judgeTiming;
            // Example: hits of -10 and +20 give a total of 10 over 2 hits, shown as "+5".
            var averageOffset = Mathf.RoundToInt((float)totalMilliSec / hitCount);

            var stringBuilder = new StringBuilder();
            // Thresholds scale with the perfect window. With perfectMilliSec 40, offsets up to 30
            // count as very accurate, under 60 as slightly off, and 60 or more as far off; the
            // sign picks early or late.
            if(absJudgeTiming <= perfectMilliSec * 0.75)
			{
                stringBuilder.AppendLine("<color=#FBC02D>아주 정확해요!</color>");
            }
			else if(absJudgeTiming < perfectMilliSec * 1.5)
			{
                stringBuilder.AppendLine((isFast ? "<color=#E57373>약간 빨라요" : "<color=#81D4FA>조금 느려요") + "</color>");
            }
			else
			{
                stringBuilder.AppendLine((isFast ? "<color=#B71C1C>많이 빨라요" : "<color=#00BFA5>많이 느려요") + "</color>");
            }
            // A plus sign is added for zero and positive values; negatives already carry their
            // minus.
            stringBuilder.AppendLine($"평균 : {(averageOffset >= 0 ? "+" : string.Empty )}{averageOffset}밀리초");
            stringBuilder.AppendLine($"현재 : {(judgeTiming >= 0 ? "+" : string.Empty)}{judgeTiming}밀리초");

            offsetMilliText.text = stringBuilder.ToString();
        }
    }

    #region HOTKEY

    /// <summary>
    /// Demo reads both offset hotkeys plus F5; Enter is read in every mode.
    /// </summary>
    protected void OnTimmingHotkey()
    {
        switch (tutorialType)
        {
            case TIMMING.NoteSync:
                HotkeyNoteSync();
                break;
            case TIMMING.MusicSync:
                HotkeyMusicSync();
                break;
            case TIMMING.Demo:
                HotkeyMusicSync();
                HotkeyNoteSync();
                HotkeyTutorial();
                break;
        }
        HotkeyEnter();
    }

    protected void HotkeyNoteSync()
	{
        // [+]
        var keyDown = InputPressed.UpdatePlusMinus();
        if (keyDown != KeyCode.None)
        {
            // Equals counts like Plus. Any other returned key leaves value 0, so the clamp keeps
            // the offset and nothing happens.
            var value = 0;
            switch (keyDown)
            {
                case KeyCode.Plus:
                case KeyCode.Equals:
                    value = 1;
                    break;
                case KeyCode.Minus:
                    value = -1;
                    break;
            }

            var before = BundlePackage.user.NoteOffset;
            // The offset stays within User.MIN_NOTE_OFFSET to MAX_NOTE_OFFSET. A press at a limit
            // changes nothing, plays no sound and skips OnApplyChangeSync.
            var offset = Mathf.Clamp(before + value, User.MIN_NOTE_OFFSET, User.MAX_NOTE_OFFSET);
            if (before != offset)
            {
                BundlePackage.user.NoteOffset = offset;
                AudioManager.Instance.PlaySe(AudioManager.SE.SlideMove, false);
                OnApplyChangeSync();
            }
        }
    }
    
    protected void HotkeyMusicSync() 
    {
        // [ ]
        var keyDown = InputPressed.UpdateBracket();
        if (keyDown != KeyCode.None)
        {
            // Left bracket lowers and right bracket raises SyncOffset by 1, clamped to the User
            // sync limits with the same no-change rule as HotkeyNoteSync.
            var value = 0;
            switch (keyDown)
            {
                case KeyCode.LeftBracket:
                    value = -1;
                    break;
                case KeyCode.RightBracket:
                    value = 1;
                    break;
                default:
                    break;
            }

            var before = BundlePackage.user.SyncOffset;
            var offset = Mathf.Clamp(before + value, User.MIN_SYNC_OFFSET, User.MAX_SYNC_OFFSET);
            if(before != offset)
			{
                BundlePackage.user.SyncOffset = offset;
                AudioManager.Instance.PlaySe(AudioManager.SE.SlideMove, false);
                OnApplyChangeSync();
            }
        }
    }

    protected void HotkeyEnter()
	{
        // ENTER
        if (Input.GetKeyDown(KeyCode.Return))
        {
            Singleton<Popup>.Instance.Show(enterMent, "예", "아니오", (index) =>
            {
                if (index == 0)
                {
                    enterFunc.Invoke();
                }
            });
        }
    }

    protected void HotkeyTutorial()
	{
        if (Input.GetKeyDown(KeyCode.F5))
        {
            Singleton<Popup>.Instance.Show("튜토리얼을 다시 보시겠습니까?", "예", "아니오", (index) =>
            {
                if (index == 0)
                {
                    // Hotkeys are shut off before the fade so no further input starts while the
                    // Timming scene reloads.
                    isHotkey = false;

                    BundlePackage.user.ResetTimmingTutorial();
                    Singleton<Fader>.Instance.FadeOut(() =>
                    {
                        SceneManager.LoadScene("Timming");
                    });
                }
            });
        }
    }

    #endregion

    protected override void OnApplyChangeSpeed()
    {
        base.OnApplyChangeSpeed();
        // One decimal place, e.g. a speed of 2.5 shows as x2.5.
        speedText.text = "현재 배속:x" + BundlePackage.user.UserSpeed.ToString("0.0");
    }

    protected override void OnApplyChangeSync()
    {
        base.OnApplyChangeSync();
        var plus = string.Empty;
        // Only positive offsets get a plus; zero shows with no sign.
        if (BundlePackage.user.SyncOffset > 0)
            plus = "+";
        musicSyncText.text = $"노래 싱크 : {plus}{BundlePackage.user.SyncOffset}";

        plus = string.Empty;
        if (BundlePackage.user.NoteOffset > 0)
            plus = "+";
        noteSyncText.text = $"노트 싱크 : {plus}{BundlePackage.user.NoteOffset}";

        // 오프셋 높이 반영
        if(!isShowGuide)
		{
            realJudgeLine.transform.localPosition = new Vector3(0, User.NoteSyncHeight, 0);
            realJudgeLine.gameObject.SetActive(true);
            realJudgeLine.GetComponent<Animation>().Stop();
            realJudgeLine.GetComponent<Animation>().Play();
        }
    }
}
