/*
 * Judges timing for a four-lane chart. Setup sizes the hit windows from the game mode,
 * SetupJudgeLine receives the lanes, and SetupNote fills each lane's queue and creates the Record.
 * Each LateUpdate, while music is set and no window is showing, it reads input (or auto-play),
 * judges the front note of each lane against Generator.deltaCurrentMilliSec, drops notes that
 * passed the Miss window, and fires onEndJudge once after the last note. HitNote sends each result
 * to the record, events, combo, score and judge text, and long notes tick extra combo in a
 * coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using Lordetra.UserRecord;

public class Judgement : Singleton<Judgement>
{
	[Header("Event")]
	[SerializeField]
	private UnityEvent<JUDGE, int> onHitNote;
	[SerializeField]
	private UnityEvent onMissNote;
	[SerializeField]
	protected UnityEvent onEndJudge;

	protected Music music;

	private DirectWav hitSource;

	[SerializeField]
	private bool isAutoPlay;
	[SerializeField]
	private bool isPlusMode;
	private bool isShowRate;

	private JudgeLine[] judgeLines;
	private JUDGE[] judgeTypes;
	/// <summary>
	/// Multipliers of the frame window, one per judgement from Perfect on. With the OFF window of
	/// 16.67 × 4.2008 ≈ 70.03 ms, the half-widths are about 70.03, 105.04, 147.06, 161.06 and
	/// 175.07 ms.
	/// </summary>
	private readonly double[] judgeRates = new double[] { 1d, 1.5, 2.1, 2.3, 2.5 };

	public static ScoreBase result;
	private Record record;

	protected ComboUI comboUI;
	protected JudgeUI judgeUI;

	protected bool isSetupJudgement;
	protected int remainingNote;

	private double lastNoteMilliSec;

	private double lastInputMilliSec;
	private int lastHitNoteIndex;
	public const double ONE_FRAME_MILLISEC = 16.67;
	private double JUDGE_FRAME_MILLISEC;

	private Dictionary<JUDGE, double> judgeMillSec; // 판정하기 위한 ms

	/// <summary>
	/// Any judgement at or beyond this one counts as a miss for events and fails the note.
	/// </summary>
	protected JUDGE cutJudge; // 미스 처리되는 판정

	private double longNoteOffsetTime;

	private float addingRatio;

	private int noobProPercent;

	private CARD noobProCard = CARD.None;


	protected void Start()
	{
		music = Music.Instance;
		comboUI = Singleton<ComboUI>.Instance;
		judgeUI = Singleton<JudgeUI>.Instance;
		hitSource = Singleton<DirectWav>.Instance;

		result = new ScoreBase();
		judgeTypes = new JUDGE[(int)JUDGE.Count];
		for (int i = 0; i < judgeTypes.Length; i++)
		{
			judgeTypes[i] = (JUDGE)i;
		}

		isShowRate = BundlePackage.closet.isShowRate;
	}

	public void Setup()
	{
		isPlusMode = BundlePackage.closet.isPlusMode;
		switch (BundlePackage.closet.gameMode)
		{
			case GAMEMODE.OFF:
			case GAMEMODE.AUTO:
				JUDGE_FRAME_MILLISEC = ONE_FRAME_MILLISEC * 4.2008;
				cutJudge = JUDGE.Miss;
				break;

			case GAMEMODE.PLUS:
				JUDGE_FRAME_MILLISEC = ONE_FRAME_MILLISEC * 2.5;
				cutJudge = JUDGE.Bad;
				break;
		}

		judgeMillSec = new Dictionary<JUDGE, double>();
		for (JUDGE i = JUDGE.Perfect; i < JUDGE.None; i++)
		{
			judgeMillSec[i] = JUDGE_FRAME_MILLISEC * judgeRates[(int)i];
		}

		// Long-note combo ticks come every four times the music's notePerMilliSec.
		longNoteOffsetTime = Music.Instance.notePerMilliSec * 4;
	}

	public void SetupJudgeLine(JudgeLine[] judgeLines)
	{
		this.judgeLines = judgeLines;
	}

	public void SetupHellMode()
	{
		cutJudge = JUDGE.Good;
	}

	/// <summary>
	/// The additions build up over calls and are counted in hundredths of a rate. A total of 10
	/// adds 0.1 to each multiplier, so Perfect in OFF mode becomes 70.03 × 1.1 ≈ 77.03 ms. Setup
	/// must have built the dictionary first.
	/// </summary>
	public void UpdateJudgeMillSecRate(float ratio)
	{
		addingRatio += ratio;
		for (JUDGE i = JUDGE.Perfect; i < JUDGE.None; i++)
		{
			judgeMillSec[i] = JUDGE_FRAME_MILLISEC * (judgeRates[(int)i] + addingRatio * 0.01f);
		}
	}

	protected void LateUpdate()
	{
		if (!music.isSetMusic || Windows.isShowing) return;

		UserInput();
		MissCheck();
		EndJudgeCheck();
	}

	public void SetupNote(List<Note> noteList)
	{
		List<Note> _noteList = new();
		// The current time is the fraction of samples played times the music length in
		// milliseconds.
		double currentMilliSec = music.currentSample / (double)music.maxSample * (music.maxTime * 1000);

		foreach (var note in noteList)
		{
			// Keeps notes whose head is no more than the Miss window in the past and not after
			// endMilliSec.
			if (currentMilliSec - note.data.headMilliSec <= judgeMillSec[JUDGE.Miss] && note.data.headMilliSec <= music.endMilliSec)
			{
				_noteList.Add(note);
			}
		}
		noteList = _noteList;

		foreach (var judgeLine in judgeLines) judgeLine.noteList.Clear();
		// Queues keep the order of the incoming list, so it must already be sorted by head time
		// for Peek to return the next note.
		foreach (var note in noteList)
		{
			judgeLines[note.data.index].noteList.Enqueue(note);
		}

		int NoteBonusTotal = noteList.Select(n => n.comboCount).Sum();
		var jenihunCardCount = 0;
		// Any exception while reading the equipped card count falls back to 0.
		try
		{
			if (BundlePackage.closet.IsEquipMode(BundlePackage.user.selectedBundle.sheet.mode))
			{
				jenihunCardCount = BundlePackage.closet.jenihunCard.Count;
			}
		}
		catch
		{
			jenihunCardCount = 0;
		}

		record = new Record(cutJudge, noteList.Count, NoteBonusTotal, jenihunCardCount);
		record.rootFileName = Generator.playMusicName;

		double musicTime = music.maxTime * 1000;

		// The latest tail plus the Miss window sets when judging ends, capped at the music length.
		// For a tail at 90000 ms with 120000 ms of music in OFF mode, this gives about 90175 ms.
		double lastNote = -2000;
		foreach (var note in noteList)
		{
			if (lastNote < note.data.tailMilliSec)
			{
				lastNote = note.data.tailMilliSec;
			}
		}
		if (lastNote > musicTime)
		{
			lastNoteMilliSec = musicTime;
		}
		else
		{
			lastNoteMilliSec = lastNote + judgeMillSec[JUDGE.Miss];
		}
		isSetupJudgement = true;
		remainingNote = noteList.Count;
		// The far-past input time makes the first hit's gap large enough for the hit sound to
		// play.
		lastInputMilliSec = -9999d;
		lastHitNoteIndex = -1;
	}

	public void SwitchAutoPlay(bool isAutoPlay)
	{
		this.isAutoPlay = isAutoPlay;
	}

	public void SwitchPlusMode(bool isPlusMode)
	{
		this.isPlusMode = isPlusMode;
		BundlePackage.closet.gameMode = isPlusMode ? GAMEMODE.PLUS : GAMEMODE.OFF;
	}


	public double GetPerfectJudgeMilliSec()
	{
		try
		{
			// If Setup has not run, the dictionary access throws and 0 is returned instead.
			return judgeMillSec[JUDGE.Perfect];
		}
		catch (System.Exception) { return 0.0; }
	}



	protected void dmdUpdate()
	{
		if (!music.isSetMusic || Windows.isShowing) return;

		UserInput();
		MissCheck();
		EndJudgeCheck();
	}

	protected virtual void HitNote(JUDGE judge, JUDGE recordJudge)
	{
		// recordJudge is None for intermediate long-note ticks and carries the head judgement on
		// the last one.
		record.AddJudge(judge, recordJudge);

		if (judge >= cutJudge)
		{
			onMissNote?.Invoke();
		}
		else
		{
			onHitNote?.Invoke(judge, record.Combo);
		}

		comboUI.OnCombo(record.Combo);
		Generator.Instance.OnGetScore(record.noteScore.score);
		if (isShowRate) comboUI.OnRate(record.noteScore.rate);

		judgeUI.OnJudge(judge);
	}

	protected virtual JUDGE TryJudge(double noteTime, double ratio = 1d)
	{
		if (isAutoPlay) return JUDGE.Perfect;

		double delta = Generator.deltaCurrentMilliSec;
		JUDGE judge = JUDGE.None;

		// Windows are checked from tightest to widest, and the first containing the clock wins.
		// For a note at 1000 ms hit at 1080 ms in OFF mode, Perfect spans 929.97 to 1070.03 and
		// fails, while the second spans 894.96 to 1105.04 and matches.
		for (JUDGE i = JUDGE.Perfect; i < JUDGE.None; i++)
		{
			double startMilliSec = noteTime - judgeMillSec[i] * ratio;
			double endMilliSec = noteTime + judgeMillSec[i] * ratio;

			if (startMilliSec <= delta && delta <= endMilliSec)
			{
				judge = i;
				break;
			}
		}

		// A judgement that would count as a miss, but still fell inside a window, is raised to
		// Perfect with noobProPercent chance, and the card is shown.
		if (judge >= cutJudge && judge != JUDGE.None && noobProPercent > 0 && Random.value * 100 < noobProPercent)
		{
			judge = JUDGE.Perfect;
			NoteGenerator.Instance.ActiveCard(noobProCard);
		}

		return judge;
	}

	private IEnumerator IELongNote(Note longNote, JudgeLine line, JUDGE hitJudge, KeyCode key)
	{
		HitNote(hitJudge, JUDGE.None);
		if (isAutoPlay)
		{
			line.Press(true);
		}
		// The head counts as one combo, so a note with comboCount 5 leaves 4 ticks.
		int hitCount = longNote.comboCount - 1;

		double startTime = longNote.data.headMilliSec;
		double tailTime = longNote.data.tailMilliSec;
		double nextHitTime = startTime + longNoteOffsetTime;
		double lastMilliSec = tailTime + judgeMillSec[JUDGE.Miss] * 1.5f;
		// In plus mode the last tick is held back and only awarded on a good release.
		int lastPressHitCount = isPlusMode ? 1 : 0;

		bool isMiss = false;
		while (hitCount > 0)
		{
			if (Generator.isPauseGame)
			{
				yield return null;
				continue;
			}

			double delta = Generator.deltaCurrentMilliSec;
			if (hitCount > lastPressHitCount)
			{
				// A tick fires every longNoteOffsetTime after the head, or at once when the tail
				// is reached.
				if (delta >= tailTime || delta >= nextHitTime)
				{
					hitCount--;
					nextHitTime += longNoteOffsetTime;
					HitNote(JUDGE.Perfect, hitCount > 0 ? JUDGE.None : hitJudge);
					line.HitEffect();
				}
			}
			bool isReleased = false;
			if (isAutoPlay && tailTime <= delta)
			{
				isReleased = true;
			}
			if (!isAutoPlay)
			{
				isReleased = Input.GetKeyUp(key);
			}
			if (isReleased)
			{
				// The tail window is 1.5 times wider in plus mode. A release outside every window
				// is a Miss, while a release inside one grants all remaining ticks as Perfect, the
				// last carrying the head judgement.
				JUDGE endJudge = TryJudge(tailTime, isPlusMode ? 1.5f : 1f);
				if (endJudge == JUDGE.None)
				{
					HitNote(JUDGE.Miss, JUDGE.Miss);
					isMiss = true;
					longNote.OneAwayLongNote();
					break;
				}
				else
				{
					for (int i = 0; i < hitCount; i++)
					{
						HitNote(JUDGE.Perfect, (i == hitCount - 1) ? hitJudge : JUDGE.None);
					}

					line.HitEffect();
					longNote.HitEnd();
					break;
				}
			}
			else if (delta > lastMilliSec)
			{
				HitNote(JUDGE.Miss, JUDGE.Miss);
				isMiss = true;
				break;
			}

			yield return null;
		}

		if (isAutoPlay)
		{
			line.Press(false);
		}
		// The note is counted as finished only when the coroutine ends, whether by release, miss
		// or running out of ticks.
		RemoveRemaining(longNote, isMiss);
	}

	protected void UserInput()
	{
		var delta = Generator.deltaCurrentMilliSec;

		for (int i = 0; i < judgeLines.Length; i++)
		{
			var judgeLine = judgeLines[i];
			if (!isAutoPlay)
			{
				if (Input.GetKeyDown(judgeLine.mainKey))
				{
					judgeLine.Press(true);
				}
				else if (Input.GetKeyUp(judgeLine.mainKey))
				{
					judgeLine.Press(false);
				}
			}

			if (judgeLine.noteList.Count <= 0)
				continue;

			bool isPressed = false;
			double time = judgeLine.noteList.Peek().data.headMilliSec;
			// Auto-play presses as soon as the front note's head time is reached.
			if (isAutoPlay && time <= delta)
			{
				isPressed = true;
			}
			if (!isAutoPlay)
			{
				isPressed = Input.GetKeyDown(judgeLine.mainKey);
			}
			if (isPressed)
			{
				var peekNote = judgeLine.noteList.Peek();
				JUDGE judgeType = TryJudge(time, 1d);

				// A press outside every window is ignored and the note stays queued.
				if (judgeType != JUDGE.None)
				{
					bool isSingle = peekNote.data.type == NOTE.Single;

					peekNote = judgeLine.noteList.Dequeue();

					if (judgeType >= cutJudge)
					{
						HitNote(judgeType, judgeType);
						peekNote.HitFail();
						RemoveRemaining(peekNote);
					}
					else
					{
						// The hit sound only plays for a noteIndex no lower than the last one
						// heard, and only if at least 70 ms have passed since the last input for
						// the same noteIndex, or 30 ms for a new one. A second hit 20 ms later
						// plays no sound.
						bool isAfterLimitTime = lastHitNoteIndex == peekNote.noteIndex;
						float gap = Mathf.Abs((float)(delta - lastInputMilliSec));
						if (peekNote.noteIndex >= lastHitNoteIndex)
						{
							if (isAfterLimitTime && gap >= 70f || !isAfterLimitTime && gap >= 30f)
							{
								hitSource.Play();
							}

							lastHitNoteIndex = peekNote.noteIndex;
						}
						lastInputMilliSec = delta;

						peekNote.HitSuccess();
						judgeLine.HitEffect();
						if (isSingle)
						{
							HitNote(judgeType, judgeType);
							RemoveRemaining(peekNote);

							if (isAutoPlay)
							{
								StartCoroutine(AutoSingleKeyPress(i));
							}
						}
						else
						{
							// Long notes are removed from the remaining count by IELongNote, not
							// here.
							StartCoroutine(IELongNote(peekNote, judgeLine, judgeType, judgeLine.mainKey));
						}
					}
				}
			}
		}
	}

	private IEnumerator AutoSingleKeyPress(int index)
	{
		judgeLines[index].Press(true);
		// Auto-play holds the lane visibly pressed for 50 to 80 ms.
		yield return new WaitForSeconds(Random.Range(0.05f, 0.0800f));
		judgeLines[index].Press(false);
	}

	protected void MissCheck()
	{
		for (int i = 0; i < judgeLines.Length; i++)
		{
			if (judgeLines[i].noteList.Count > 0)
			{
				JudgeLine judgeLine = judgeLines[i];
				Note peekNote = judgeLine.noteList.Peek();
				double peekTime = peekNote.data.headMilliSec;
				// At most one note per lane is dropped per frame, the one whose head is more than
				// the Miss window in the past.
				if (Generator.deltaCurrentMilliSec - peekTime > judgeMillSec[JUDGE.Miss])
				{
					peekNote = judgeLine.noteList.Dequeue();
					peekNote.HitFail();
					HitNote(JUDGE.Miss, JUDGE.Miss);
					RemoveRemaining(peekNote);
				}
			}
		}
	}

	protected void EndJudgeCheck()
	{
		if (!isSetupJudgement) return;

		// Fires once: the flag is cleared so later frames skip it.
		if (lastNoteMilliSec <= Generator.deltaCurrentSec * 1000)
		{
			isSetupJudgement = false;
			onEndJudge?.Invoke();
		}
	}

	private void RemoveRemaining(Note note, bool isMiss = false)
	{
		remainingNote--;
		// When the last note is done, the end time moves up to that note's head or tail time and
		// the static result is filled from the record.
		if (remainingNote <= 0)
		{
			if (note.type == NOTE.Long)
			{
				lastNoteMilliSec = note.data.tailMilliSec;
			}
			else if (note.type == NOTE.Single)
			{
				lastNoteMilliSec = note.data.headMilliSec;
			}

			result.Setup(record.GetScoreBase());
		}
	}

	public void AddNoobProCard(CARD noobProCard, int noobProPercent)
	{
		// Read by TryJudge to turn would-be misses into Perfect.
		this.noobProCard = noobProCard;
		this.noobProPercent = noobProPercent;
	}
}
