/*
 * Turns the note Generator into a chart editor. On start it hooks the music play, pause and stop
 * events, zeroes the sync offset and start delay, and opens EditDirectory so a song folder is
 * picked. MusicDB then loads that folder into bundle. While music is not playing, Update handles
 * mouse note drawing, wheel scrolling and undo keys. CreateNote and EraseNote change noteList,
 * rebuild bundle.sheet.notes from it and record WorkNote entries in a WorkStack for undo and redo.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class EditGenerator : Generator
{
    [Header("Editor")]
    [SerializeField] private RectTransform gearRect;
    [SerializeField] private GraphicRaycaster raycaster;

    [Header("Note")]
    [SerializeField] private RectTransform startLine;
    [SerializeField] private EditPreviewNote previewNote;
    [SerializeField] private EditPreviewLongNote previewLongNote;

    [Header("Area")]
    [SerializeField] private RectTransform perfectArea;

    /// <summary>
    /// Set in Awake; if more than one EditGenerator exists, the last one to wake is kept.
    /// </summary>
    public static EditGenerator Instance { get; private set; }
    public EditMusicBundle bundle { get; private set; }
    private PointerEventData pointer;
    private List<RaycastResult> hits = new List<RaycastResult>();
    /// <summary>
    /// Last playback event seen through the music callbacks; Update compares it with
    /// music.isPlaying.
    /// </summary>
    private MUSIC_STATE musicState;
    private WorkStack workStack;

    /// <summary>
    /// True from a left press on a beat line until release, so dragging off a line keeps the
    /// long-note preview updating.
    /// </summary>
    private bool isGenerating;

    protected bool isPlayingBefore;
    
    protected void Awake()
    {
        base.Awake();

        Instance = this;
        isEditMode = true;
        workStack = new WorkStack();
    }

    protected override void StartGenerator()
    {
        // A pointer with no EventSystem, used only to feed manual raycasts in NoteMaker.
        pointer = new PointerEventData(null);
        previewNote.gameObject.SetActive(false);
        previewLongNote.gameObject.SetActive(false);

        musicState = MUSIC_STATE.Stop;

        music.onPlayMusic += OnPlayMusic;
        music.onPauseMusic += OnPauseMusic;
        music.onStopMusic += OnStopMusic;
        
        BundlePackage.user.SyncOffset = 0;
        music.startDelayTime = 0f;

        gearBack.Setup(false);
        gearBack.SetupButtons(gearBase.GetGearButtons());

        workStack.Clear();

        // Passing false makes the first picker ignore Escape, so it stays open until a folder is
        // chosen.
        OnSelectMusic(false);
    }

    public void OnSelectMusic(bool isCancel = true)
    {        
        Singleton<EditDirectory>.Instance.Open(
            "편집할 노래를 선택해주세요", 
            "열기", EditDirectory.TYPE.Load, EditDirectory.EXTENTION.Directory,
            isCancel,
            (directory) => 
            {
                MusicDB.LoadEditBundle(directory, (bundle) =>
                    {
                        // A null bundle is ignored, and whatever bundle was open before stays in
                        // use.
                        if (bundle == null) return;

                        this.bundle = bundle;
                        OnOpenNewMusic();
                    }
                );
            }
        );
    }

    private void OnOpenNewMusic()
    {
        if (bundle.info.IsSetInfo())
        {
            Singleton<SystemPopup>.Instance.Show("파일을 열었습니다.");
            Singleton<EditInfoUI>.Instance.Setup(bundle);
            SetupGenerator(bundle);
        }
        else
        {
            // When info is missing, the UI and generator setup is deferred until ChangeMusicInfo
            // calls back.
            bundle.ChangeMusicInfo(true, () =>
                {
                    Singleton<SystemPopup>.Instance.Show("파일을 열었습니다.");
                    Singleton<EditInfoUI>.Instance.Setup(bundle);
                    SetupGenerator(bundle);
                }
            );
        }
    }

    /// <summary>
    /// Rebuilds the info UI and the notes from the current bundle without reloading it from
    /// MusicDB.
    /// </summary>
    public void UpdateGenerator()
    {
        Singleton<EditInfoUI>.Instance.Setup(bundle);
        SetupGenerator(bundle);
    }

    protected void Update()
    {
        if (!music.isSetMusic) return;

        if (music.isPlaying)
        {
            UpdateMove();
        }
        else
        {
            // musicState still says Play while music has stopped playing, so the stop path is run
            // here to reset notes and state.
            if (musicState == MUSIC_STATE.Play)
                music.OnStopMusic();

            // Drawing, scrolling and undo work only while music is not playing.
            NoteMaker();
            Scrolling();
            WorkRevert();
        }
        ShowingNote();

        ChangeSpeed();
        ChangeBeatSnap();

        // Ctrl+Space stops playback, and Space alone starts it.
        if (Input.GetKeyDown(KeyCode.Space))
        {
            if (Input.GetKey(KeyCode.LeftControl))
            {
                music.OnStopMusic();
            }
            else
            {
                music.OnPlayMusic();
            }
        }

    }

    private void OnPlayMusic()
    {
        foreach (var note in noteList)
            note.ResetNote();
        // Only during playback does Judgement receive the real note list; pause and stop hand it
        // an empty one.
        Singleton<Judgement>.Instance.SetupNote(noteList);

        previewLongNote.gameObject.SetActive(false);
        previewNote.gameObject.SetActive(false);

        musicState = MUSIC_STATE.Play;
    }

    private void OnPauseMusic()
    {
        foreach (var note in noteList)
            note.ResetNote();
        Singleton<Judgement>.Instance.SetupNote(new List<Note>());

        // Notes are snapped back to the slider position after the reset.
        SetPositionForce();
        musicState = MUSIC_STATE.Pause;
    }

    private void OnStopMusic()
    {
        foreach (var note in noteList)
            note.ResetNote();
        Singleton<Judgement>.Instance.SetupNote(new List<Note>());

        SetPositionForce();
        musicState = MUSIC_STATE.Stop;
    }

    /// <summary>
    /// Adds a note unless it collides. A tap is rejected if any existing note compares equal with
    /// ==. A long note is rejected if a tap in the same lane has an int-truncated head inside
    /// [head, tail] inclusive. Example: a long from 1000.7 to 2000.2 ms in lane 2 checks 1000 to
    /// 2000, so a tap at 2000.9 ms (truncated to 2000) blocks it. isRevert skips recording, because
    /// Add would also wipe the redo stack.
    /// </summary>
    protected void CreateNote(NoteData data, bool isRevert = false)
    {
        // 이미 해당 시간대에 노트가 있을 때
        if (data.type == NOTE.Single)
        {
            if (bundle.sheet.notes.Count(n => n == data) > 0) return;
        }
        else if (data.type == NOTE.Long)
        {
            if (bundle.sheet.notes.Where(b => b.type == NOTE.Single && b.index == data.index).Count(s => 
                    (int)data.headMilliSec <= (int)s.headMilliSec && (int)s.headMilliSec <= (int)data.tailMilliSec) > 0) return;
        }
        
        if (!isRevert)
            workStack.Add(new WorkNote(data, true));

        CreateNote(data.type == NOTE.Single ? notePrefab : longNotePrefab, data, true);
        // The sheet array is rebuilt from noteList after every change, so noteList is the source
        // of truth.
        bundle.sheet.notes = noteList.Select(n => n.data).ToArray();

        Singleton<EditInfoUI>.Instance.OnChangeNoteCount(bundle.sheet.notes.Select(note => note.ComboCount()).Sum());
    }

    /// <summary>
    /// Removes the note from noteList and the sheet only; its GameObject is not destroyed here.
    /// </summary>
    public void EraseNote(Note note, bool isRevert = false)
    {
        if (!isRevert)
            workStack.Add(new WorkNote(note.data, false));

        noteList.Remove(note);
        bundle.sheet.notes = noteList.Select(a => a.data).ToArray();
        Singleton<EditInfoUI>.Instance.OnChangeNoteCount(bundle.sheet.notes.Select(b => b.ComboCount()).Sum());
    }

    /// <summary>
    /// Ctrl+Z undoes and Ctrl+Shift+Z redoes. WorkStack has already flipped isCreate, so true means
    /// the note must be recreated and false means it must be removed.
    /// </summary>
    private void WorkRevert()
    {
        if (Input.GetKey(KeyCode.LeftControl) && Input.GetKeyDown(KeyCode.Z))
        {        
            WorkNote work = null;
            if (Input.GetKey(KeyCode.LeftShift)) // 되돌리기 취소
            {
                work = workStack.UnRevert();
            }
            else // 되돌리기
            {
                work = workStack.Revert();
            }

            if (work != null)
            {
                // 삭제 되돌리기 => 노트 제작
                if (work.isCreate)
                {
                    CreateNote(work.data, true);
                }
                // 제작 되돌리기 => 노트 삭제
                else
                {
                    // The note to remove is found by == on its data, and is removed through the
                    // edit note's own OnRemoveNote(true).
                    var note = noteList.First(n => n.data == work.data);
                    if (note is EditLongNote)
                    {
                        (note as EditLongNote).OnRemoveNote(true);
                    }
                    else if (note is EditNote)
                    {
                        (note as EditNote).OnRemoveNote(true);
                    }
                }
            }
        }

        // 노트 전체 삭제 => 1/4박자마다 태핑노트
        else if (Input.GetKeyDown(KeyCode.F3))
        {
            // F3 clears the chart, then places a tap every beatPerMilliSec for i below beatMeter *
            // 30, stopping once past endMilliSec. With beatMeter 4 that is up to 120 taps. The
            // taps are not undoable, and ClearAllNote also empties the history.
            Singleton<Popup>.Instance.Show("경고\n1/4박자 기준으로 노트 30개 생성\n모든 노트가 삭제됩니다.", "예", "아니오", (index) =>
                {
                    if (index != 0) return;

                    ClearAllNote();
                    for (int i = 0; i < music.beatMeter * 30; i++)
                    {
                        var milli = music.beatPerMilliSec * i;
                        if (milli > music.endMilliSec) break;

                        CreateTap(milli);
                    }
                }
            );
        }

        // 노트 전체 삭제 => 1박자마다 태핑노트
        else if (Input.GetKeyDown(KeyCode.F4))
        {
            // F4 places up to 30 taps, one per barPerMilliSec step, from 0 ms, again stopping past
            // endMilliSec.
            Singleton<Popup>.Instance.Show("경고\n1박자 기준으로 노트 30개 생성\n모든 노트가 삭제됩니다.", "예", "아니오", (index) =>
                {
                    if (index != 0) return;

                    ClearAllNote();
                    for (int i = 0; i < 30; i++)
                    {
                        var milli = music.barPerMilliSec * i;
                        if (milli > music.endMilliSec) break;

                        CreateTap(milli);
                    }
                }
            );
        }
    }

    protected override void ChangeSpeed()
    {
        // The speed is read before and after the base call, so the text refreshes only on a real
        // change.
        var origin = BundlePackage.user.UserSpeed;
        base.ChangeSpeed();

        if (origin != BundlePackage.user.UserSpeed)
            Singleton<EditInfoUI>.Instance?.ChangeSpeedText(BundlePackage.user.UserSpeed);
    }

    protected override int InputChangeSpeed()
    {
        var result = base.InputChangeSpeed();

        // Ctrl plus the mouse wheel adds a speed step only when the base input gave none; the raw
        // axis sign becomes -1 or +1.
        if (Input.GetKey(KeyCode.LeftControl) && result == 0)
        {
            var scroll = Input.GetAxisRaw("Mouse ScrollWheel");

            if (scroll < 0) result = -1;
            else if (scroll > 0) result = 1;
            else result = 0;
        }

        return result;
    }

    /// <summary>
    /// Alt plus the wheel moves the beat snap by one, clamped to 1..16. Example: at 16, scrolling
    /// up gives 16 again, so nothing is updated.
    /// </summary>
    private void ChangeBeatSnap()
    {
        int value = 0;

        if (Input.GetKey(KeyCode.LeftAlt))
        {
            var scroll = Input.GetAxis("Mouse ScrollWheel");

            if (scroll < 0) value = -1;
            else if (scroll > 0) value = 1;
        }

        if (value != 0)
        {
            var origin = BundlePackage.user.BeatSnap;
            var curr = Mathf.Clamp(BundlePackage.user.BeatSnap + value, 1, 16);

            if (origin != curr)
            {
                BundlePackage.user.BeatSnap = curr;
                beatManager.UpdateBeatSnap();
                Singleton<EditInfoUI>.Instance.ChangeBeatSnapText(BundlePackage.user.BeatSnap);
            }
        }
    }

    public void OnChangeMusicSlide()
    {
        SetPositionForce();
    }

    private void Scrolling()
    {
        // Ctrl and Alt wheel input belongs to speed and beat snap, so the slider scrolls only with
        // neither held and the mouse over gearRect.
        if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.LeftAlt)) return;

        if (RectTransformUtility.RectangleContainsScreenPoint(gearRect, Input.mousePosition))
        {
            var scroll = Input.GetAxis("Mouse ScrollWheel");

            if (scroll > 0) Singleton<EditSliderUI>.Instance.ScrollSlider(true);
            else if (scroll < 0) Singleton<EditSliderUI>.Instance.ScrollSlider(false);
        }
    }

    public void ClearAllNote()
    {
        // Returns early when the sheet already has no notes.
        if (bundle.sheet.notes.Count() == 0) return;

        bundle.sheet.notes = new NoteData[0];

        foreach (var note in noteList)
        {
            Destroy(note.gameObject);
        }
            
        noteList.Clear();
        // Undo history is dropped, since its entries refer to notes that are now gone.
        workStack.Clear();
    }

    private void NoteMaker()
    {
        // Both previews are hidden every frame and shown again only when this frame's hit supports
        // them.
        previewLongNote.gameObject.SetActive(false);
        previewNote.gameObject.SetActive(false);

        pointer.position = Input.mousePosition;
        hits.Clear();
        raycaster.Raycast(pointer, hits);

        // 현재 레이캐스트된 곳이 없음
        if (hits.Count <= 0)
        {
            isGenerating = false;
            return;
        }

        var hit = hits[0];
        // Only the first raycast hit is checked; it yields a line only if it carries a
        // BeatBarLineHandler that returns one.
        var beatLine = hit.gameObject.GetComponent<BeatBarLineHandler>()?.GetEditNoteLine();

        // 라인이 없고, 누르고 있는 중이 아님
        if (beatLine == null && !isGenerating) return;

        // 라인이 있음
        if (beatLine != null)
        {
            previewNote.gameObject.SetActive(true);
            beatLine.SetPreviewPosition(previewNote);
        }

        // 해당 비트라인 안에 있으면서 생성이 안 된 상태이며
        // 마우스 클릭(좌측)을 했을 때
        if (Input.GetMouseButtonDown(0) && beatLine != null)
        {
            // startLine stores the snapped press position; its local y becomes the head on
            // release.
            startLine.transform.position = previewNote.transform.position;
            isGenerating = true;
        }

        // 마우스 클릭 중
        else if (Input.GetMouseButton(0) && isGenerating)
        {
            var mouse = rect.InverseTransformPoint(Input.mousePosition).y;
            var line = rect.InverseTransformPoint(startLine.position).y;

            // 배치하려는 위치가 이전 위치보다 낮음
            if (line >= mouse)
            {
                previewLongNote.gameObject.SetActive(false);
                return;
            }

            previewLongNote.gameObject.SetActive(true);

            previewLongNote.transform.position = startLine.position;
            var width = previewLongNote.rect.sizeDelta.x;

            // Off a line the preview follows the raw mouse height; on a line it snaps to that
            // line's position.
            if (beatLine == null) // 노트라인이 아님
            {
                previewLongNote.rect.sizeDelta = new Vector2(width, mouse - line);
            }
            else // 노트라인
            {
                var note = rect.InverseTransformPoint(beatLine.GetPosition()).y;
                previewLongNote.rect.sizeDelta = new Vector2(width, note - line);
            }
        }

        // 떼는 중에 비트라인 안일 때
        else if (Input.GetMouseButtonUp(0))
        {
            if (beatLine != null && isGenerating)
            {
                // The release point is snapped by SetPreviewPosition. Tail is the preview's local
                // y minus the local y of rect and syncPivot before the millisecond conversion.
                var head = startLine.localPosition.y;
                beatLine.SetPreviewPosition(previewNote);
                var tail = previewNote.rect.localPosition.y - rect.localPosition.y - syncPivot.localPosition.y;

                // 위치를 밀리초로 변환
                var headMilli = music.HeightToMilliSec(head);
                var tailMilli = music.HeightToMilliSec(tail);

                // 밀리초가 같은 경우
                if ((int)headMilli == (int)tailMilli)
                {
                    tailMilli = headMilli;
                }
                else if ((int)headMilli > (int)tailMilli)
                {
                    var swap = headMilli;
                    headMilli = tailMilli;
                    tailMilli = swap;
                }

                var isTap = (int)headMilli == (int)tailMilli;

                NoteData data = new NoteData
                {
                    type = isTap ? NOTE.Single : NOTE.Long,
                    index = previewNote.editIndex,
                    headMilliSec = headMilli,
                    tailMilliSec = tailMilli
                };

                CreateNote(data);
            }
            // A release off a line ends the drag without creating anything.
            isGenerating = false;
        }
    }

    /// <summary>
    /// Adds a tap in lane 3 with head equal to tail, marked as revert so it is not pushed to the
    /// undo stack.
    /// </summary>
    private void CreateTap(double milli)
    {
        NoteData data = new NoteData
        {
            type = NOTE.Single,
            index = 3,
            headMilliSec = milli,
            tailMilliSec = milli
        };

        CreateNote(data, true);
    }

    public void OnOpenOption()
    {
        // Remembers whether playback was running so closing the option resumes only in that case.
        isPlayingBefore = music.isPlayingSelf;
        music.OnPauseMusic();
        Generator.isPauseGame = true;
    }

    public void OnCloseOption(string command)
    {
        if (isPlayingBefore)
            music.OnPlayMusic();
        Generator.isPauseGame = false;
    }

    protected override void OnApplyChangeSync()
    {
        // A sync change moves the zero point, so notes are repositioned.
        SetPositionForce();
        UpdatePerfectArea();
    }

    public void UpdatePerfectArea()
    {
    }

    /// <summary>
    /// One undo entry; isCreate flips each time it moves between the two stacks.
    /// </summary>
    private class WorkNote
    {
        public NoteData data;
        public bool isCreate;

        public WorkNote(NoteData data, bool isCreate)
        {
            this.data = data;
            this.isCreate = isCreate;
        }
    }

    /// <summary>
    /// Undo and redo stacks. Add clears redo, and Revert and UnRevert move the top entry across and
    /// flip it. Example: creating note A pushes (A, true); Ctrl+Z returns (A, false), so A is
    /// removed; Ctrl+Shift+Z returns (A, true), so A is recreated.
    /// </summary>
    private class WorkStack
    {
        private Stack<WorkNote> stack;
        private Stack<WorkNote> unrevert;

        public WorkStack()
        {
            stack = new Stack<WorkNote>();
            unrevert = new Stack<WorkNote>();
        }

        public void Add(WorkNote note)
        {
            stack.Push(note);
            unrevert.Clear();
        }
        
        public void Clear()
        {
            stack.Clear();
            unrevert.Clear();
        }

        public WorkNote Revert()
        {
            // An empty stack returns null, which WorkRevert treats as nothing to do.
            if (stack.Count <= 0) return null;

            WorkNote work = stack.Pop();
            work.isCreate = !work.isCreate;
            unrevert.Push(work);
            return work;
        }

        public WorkNote UnRevert()
        {
            if (unrevert.Count <= 0) return null;

            WorkNote work = unrevert.Pop();
            work.isCreate = !work.isCreate;
            stack.Push(work);
            return work;
        }
    }

    private class StartLine
    {
        public float offset;
        public int index;

        public StartLine(float offset, int index)
        {
            this.offset = offset;
            this.index = index;
        }
    }

    /// <summary>
    /// Which playback event arrived last, as set by the three music callbacks.
    /// </summary>
    private enum MUSIC_STATE { Play, Pause, Stop }
}
