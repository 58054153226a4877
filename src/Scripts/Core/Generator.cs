/*
 * Runs the scrolling note field for a chart. Awake registers the static Instance, resets the mute
 * and pause flags, clears the music, and swaps the scene's gear objects for ones from the chosen
 * skin bundle, handing their buttons and judge lines to Judgement. Start hands the audio and video
 * players to the music, creates the note list, applies the sync offset and then calls the
 * subclass's StartGenerator, so SetupGenerator can only run after Start. Each frame UpdateMove
 * moves this container down by elapsed time and speed. The static deltaCurrentMilliSec it keeps is
 * the clock that Judgement reads for every hit and miss check.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Video;
using Lordetra.UserRecord;

public abstract class Generator : MonoBehaviour
{
	[Header("Video")]
	[SerializeField]
	private AudioSource musicAudio;
	[SerializeField]
	private VideoPlayer musicVideo;
	[Header("Note")]
	[SerializeField]
	protected Transform noteParent;
	[SerializeField]
	protected Note notePrefab;
	[SerializeField]
	protected LongNote longNotePrefab;
	[Header("Beat")]
	[SerializeField]
	protected RectTransform syncPivot;
	[SerializeField]
	protected BeatBarManager beatManager;
	[Header("Gear")]
	[SerializeField]
	protected Transform gearBackPivot;
	[SerializeField]
	protected GearBack gearBack;
	[SerializeField]
	protected Transform gearBasePivot;
	[SerializeField]
	protected GearBase gearBase;
	[Header("Judgement")]
	[SerializeField]
	protected Judgement judgement;

	/// <summary>
	/// Notes kept sorted by head time and then lane; CreateNote rebuilds this order after each
	/// insert.
	/// </summary>
	protected List<Note> noteList;
	protected Music music;

	/// <summary>
	/// Set in Awake; Judgement reaches the current generator through this.
	/// </summary>
	public static Generator Instance { get; private set; }
	protected Transform transform;
	protected RectTransform rect;

	protected bool isLockChangeSpeed; // 모드 등의 이유로 배속 고정
	protected bool isEditMode; // 에디트모드

	public static bool isPauseGame { get; protected set; }
	private Transform root;
	/// <summary>
	/// Vertical limits in root space, set in Awake; ShowingNote hides notes outside them.
	/// </summary>
	private float showAreaTop;
	private float showAreaBottom;

	public static string playMusicName { get; private set; }
	/// <summary>
	/// Playback clock in seconds; UpdateMove advances it each frame, and it is snapped to the audio
	/// position when the two drift apart.
	/// </summary>
	public static double deltaCurrentSec;
	public static double deltaCurrentMilliSec;

	protected void Awake()
	{
		Instance = this;

		transform = base.transform;
		rect = GetComponent<RectTransform>();

		DirectWav.isMute = false;
		isPauseGame = false;

		music = Music.Instance;
		music.ClearMusic();

		root = transform.root;
		showAreaTop = 640;
		showAreaBottom = -740;

		Singleton<DirectWav>.Instance.ChangeCurrent();
		// The scene's placeholder gear objects are destroyed before the skin's prefabs are
		// instantiated under the same pivots.
		Destroy(gearBack.gameObject);
		Destroy(gearBase.gameObject);

		// 랜덤일 경우
		SKIN_ID id = BundlePackage.closet.skinID;
		// A RANDOM skin setting is turned into one skin the player owns before its bundle is
		// looked up.
		if (id == SKIN_ID.RANDOM) id = BundlePackage.closet.GetRandomHaveSkin();

		gearBack = Instantiate(BundlePackage.resourceBundle.GetGearBundle(id).gearBasement, gearBackPivot);
		gearBase = Instantiate(BundlePackage.resourceBundle.GetGearBundle(id).gearBase, gearBasePivot);
		gearBack.Setup(false);

		// The base's buttons and the basement's judge lines can only be wired once both instances
		// exist.
		gearBack.SetupButtons(gearBase.GetGearButtons());
		judgement.SetupJudgeLine(gearBack.GetJudgeLines());
	}

	protected void Start()
	{
		music.InitMusic(musicAudio, musicVideo);

		noteList = new List<Note>();
		// The prefab stays inactive so only the clones made in CreateNote, which activate
		// themselves, ever show.
		notePrefab.gameObject.SetActive(false);

		OnApplyChangeSync();
		StartGenerator();
	}

	protected void OnDestroy()
	{
		DirectWav.isMute = false;
	}

	public virtual void SetupGenerator(MusicBundle bundle)
	{
		playMusicName = bundle.rootFileName;

		music.SetupMusic(bundle);
		beatManager.Setup();
		Singleton<Judgement>.Instance.Setup();

		noteList.Clear();

		// Maps each chart lane to a screen lane: MIRROR sends lane 0 to 3 and lane 3 to 0, and
		// RANDOM shuffles the four entries.
		int[] lineRange = new int[] { 0, 1, 2, 3 }; // 일반
		PATTERN pattern = BundlePackage.closet.pattern;
		switch (pattern)
		{
			case PATTERN.MIRROR:
				lineRange = new int[] { 3, 2, 1, 0 }; // 미러
				break;
			case PATTERN.RANDOM:
				Tool.Shuffle(lineRange); // 랜덤
				break;
		}

		// Duplicate notes are dropped by NoteData's equality. The sheet is only replaced when
		// something was actually removed.
		var notes = bundle.sheet.notes.Distinct().ToArray();

		if (bundle.sheet.notes.Length != notes.Length)
		{
			bundle.sheet.notes = notes;
		}

		for (int i = 0; i < bundle.sheet.notes.Length; i++)
		{
			var data = bundle.sheet.notes[i];
			// Head and tail are compared after truncating to whole milliseconds, so a long note
			// from 1000.2 to 1000.9 ms becomes a single note.
			if (data.type == NOTE.Long && (int)data.headMilliSec == (int)data.tailMilliSec)
			{
				data.type = NOTE.Single;
				data.tailMilliSec = data.headMilliSec;
			}
			// data.index must be 0 to 3 to fit lineRange.
			data.index = lineRange[data.index];
			CreateNote(data.type == NOTE.Single ? notePrefab : longNotePrefab, data, false);
		}

		bundle.sheet.OnEndLoad();
		music.OnStopMusic();
	}

	protected virtual void CreateNote(Note notePrefab, NoteData data, bool isEditMode = false)
	{
		// A note starting before 0 is shifted, not trimmed: head -200 with tail 300 becomes head 0
		// with tail 500, so its length of 500 ms is kept.
		if (data.headMilliSec < 0)
		{
			data.tailMilliSec -= data.headMilliSec;
			data.headMilliSec = 0;
		}

		var note = Instantiate(notePrefab, noteParent);
		note.gameObject.SetActive(true);

		note.SetNote(music.sheet.key, data, isEditMode);
		noteList.Add(note);

		// The whole list is re-sorted on each insert, and siblings are reordered to match, so
		// later notes draw on top of earlier ones.
		Note[] noteArray = noteList
			.OrderBy(n => n.data.headMilliSec)
			.ThenBy(n => n.data.index)
			.ToArray();

		foreach (var n in noteArray) n.transform.SetAsLastSibling();
		noteList = noteArray.ToList();
	}

	protected void UpdateMove()
	{
		deltaCurrentSec += Time.deltaTime;
		// Divides the audio sample position by 44100 to get seconds.
		var musicSec = music.currentSample / 44100d;
		float gapSec = Mathf.Abs((float)(deltaCurrentSec - musicSec));

		float minGapSec = Time.deltaTime;
		// If the frame clock drifts from the audio by one frame's duration or more, the position
		// snaps to the audio. For example, with deltaTime 0.016, a clock of 10.000 and audio at
		// 10.030, the gap is 0.030 and triggers SetPositionForce.
		if (gapSec >= minGapSec)
		{
			SetPositionForce();
			return;
		}

		deltaCurrentMilliSec = deltaCurrentSec * 1000;

		// Scroll distance is FIXED_BEAT_HEIGHT times user speed times seconds, with the container
		// moving downward.
		transform.localPosition = Vector3.down * (float)(Music.FIXED_BEAT_HEIGHT * BundlePackage.user.UserSpeed * deltaCurrentSec);

		beatManager.OnMove();
	}

	protected void SetPositionForce()
	{
		// Until music is set, the clock and position stay as they were.
		if (!music.isSetMusic) return;

		deltaCurrentSec = music.currentSample / 44100d;
		deltaCurrentMilliSec = deltaCurrentSec * 1000;

		transform.localPosition = Vector3.down * (float)(Music.FIXED_BEAT_HEIGHT * BundlePackage.user.UserSpeed * deltaCurrentSec);

		beatManager.OnMove();
	}

	protected virtual void ShowingNote()
	{
		for (int i = 0; i < noteList.Count; i++)
		{
			Note note = noteList[i];

			// The note's pivot is treated as its bottom edge, and the top edge is found by adding
			// its height.
			float noteBottomPosY = root.InverseTransformPoint(note.rectTransform.position).y;
			float noteTopPosY = noteBottomPosY + note.rectTransform.sizeDelta.y;

			// Notes whose top is already below the area are turned off and skipped.
			if (noteTopPosY < showAreaBottom) // 보여줄 필요 없음.
			{
				note.gameObject.SetActive(false);
				continue;
			}

			bool isShow = noteBottomPosY < showAreaTop && noteTopPosY > showAreaBottom;
			// SetActive is only called when the visibility actually changes.
			if (note.gameObject.activeSelf != isShow)
			{
				note.gameObject.SetActive(isShow);
			}
		}
	}

	public void OnGetScore(int score)
	{
		gearBase.OnScore(score);
	}

	protected virtual void ChangeSpeed()
	{
		int direction = InputChangeSpeed();
		if (direction != 0)
		{
			// At either speed limit, the key press is ignored before any sound plays or anything
			// is reapplied.
			if (direction < 0 && BundlePackage.user.UserSpeed == User.MIN_USER_SPEED) return;
			if (direction > 0 && BundlePackage.user.UserSpeed == User.MAX_USER_SPEED) return;

			// Steps of 0.1 per press, clamped to the user limits, so 2.0 with direction -1 becomes
			// 1.9.
			BundlePackage.user.UserSpeed = Mathf.Clamp(BundlePackage.user.UserSpeed + 0.1f * direction, User.MIN_USER_SPEED, User.MAX_USER_SPEED);
			if (!isEditMode) AudioManager.Instance.PlaySe(AudioManager.SE.SlideMove);

			OnApplyChangeSpeed();
		}
	}

	/// <summary>
	/// Sizes are recalculated before every note repositions, then beat bars are rebuilt and the
	/// container is snapped to the audio time at the new speed.
	/// </summary>
	protected virtual void OnApplyChangeSpeed()
	{
		gearBase.OnSpeed(BundlePackage.user.UserSpeed);
		music.CalculateSize();

		foreach (var note in noteList)
		{
			note.UpdatePosition();
		}

		beatManager.Setup();
		SetPositionForce();
	}

	protected virtual int InputChangeSpeed()
	{
		// While a window is showing, the speed option's active state follows the lock flag.
		if (Windows.isShowing && Singleton<OptionSpeed>.Instance != null)
		{
			Singleton<OptionSpeed>.Instance.OnSwitchActive(!isLockChangeSpeed);
		}

		if (isLockChangeSpeed) return 0;

		// Returns -1 or +1 only while Alpha1 or Alpha2 is held and InputPressed.UpdateSpeed
		// reports that key; otherwise it returns 0.
		if (Input.GetKey(KeyCode.Alpha1) || Input.GetKey(KeyCode.Alpha2))
		{
			return InputPressed.UpdateSpeed() switch
			{
				KeyCode.Alpha1 => -1,
				KeyCode.Alpha2 => +1,
				_ => 0,
			};
		}

		return 0;
	}

	protected virtual void OnApplyChangeSync()
	{
		// Moves the sync pivot to the user's note sync height and then resyncs the scroll
		// position.
		syncPivot.localPosition = new Vector3(0, User.NoteSyncHeight, 0);
		SetPositionForce();
	}

	protected abstract void StartGenerator();
}
