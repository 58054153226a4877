/*
 * Editor panel that shows the loaded sheet's title, note count, speed and beat snap. It also edits
 * the sheet's maker, mode and level from three input fields. Setup stores the bundle and fills
 * every field. Each end-edit handler checks its input, writes it into the sheet, and then rewrites
 * its field from the sheet, so rejected input reverts. All handlers do nothing until Setup has
 * been called.
 */
using System;
using System.Linq;
using TMPro;
using UnityEngine;

/// <summary>
/// 에디터 정보 표시 (노래 제목/시트 이름, 노트 수, 배속, 비트 스냅)
/// 시트 정보 (제작자, 모드, 레벨) 입력
/// </summary>
public class EditInfoUI : Singleton<EditInfoUI>
{
    [SerializeField] private TMP_Text titleText;
    [SerializeField] private TMP_Text noteCountText;
    [SerializeField] private TMP_Text speedText;
    [SerializeField] private TMP_Text beatSnapText;

    [Header("Sheet")]
    [SerializeField] private TMP_InputField makerField;
    [SerializeField] private TMP_InputField modeField;
    [SerializeField] private TMP_InputField levelField;

    private EditMusicBundle bundle;

    private void Awake()
    {
        base.Awake();

        // Handlers fire when editing ends, not on each keystroke.
        makerField.onEndEdit.AddListener(OnEndEditMaker);
        modeField.onEndEdit.AddListener(OnEndEditMode);
        levelField.onEndEdit.AddListener(OnEndEditLevel);
    }

    public void Setup(EditMusicBundle bundle)
    {
        this.bundle = bundle;

        makerField.text = bundle.sheet.Maker;
        modeField.text = bundle.sheet.mode.ToString();
        levelField.text = bundle.sheet.level.ToString();

        OnChangedEditorTitle();
        // The note count is the sum of each note's ComboCount, not the number of note objects.
        OnChangeNoteCount(bundle.sheet.notes.Select(note => note.ComboCount()).Sum());
        ChangeSpeedText(BundlePackage.user.UserSpeed);
        ChangeBeatSnapText(BundlePackage.user.BeatSnap);
    }

    // 저장하지 않은 변경이 있으면 제목 뒤에 * 표시
    public void OnChangedEditorTitle()
    {
        if (bundle == null) return;

        var sheetName = string.IsNullOrEmpty(bundle.sheet.fileName) ? "새 시트" : bundle.sheet.fileName;
        // For title "A", an unsaved sheet with no file name gives "A - 새 시트 *".
        titleText.text = string.Format("{0} - {1}{2}", bundle.info.title, sheetName, bundle.sheet.IsChange ? " *" : string.Empty);
    }

    public void OnChangeNoteCount(int count)
    {
        noteCountText.text = count.ToString();
    }

    public void ChangeSpeedText(float speed)
    {
        speedText.text = "x" + speed.ToString("F1");
    }

    public void ChangeBeatSnapText(int beatSnap)
    {
        beatSnapText.text = "1/" + beatSnap;
    }

    private void OnEndEditMaker(string maker)
    {
        if (bundle == null) return;

        bundle.sheet.Maker = maker.Trim();
    }

    private void OnEndEditMode(string text)
    {
        if (bundle == null) return;

        // Parsing ignores case, so "angel" sets Angel. Enum.TryParse also accepts numbers, so
        // IsDefined is needed to reject something like "9", and None is excluded explicitly.
        if (Enum.TryParse(text.Trim(), true, out MODE mode) && Enum.IsDefined(typeof(MODE), mode) && mode != MODE.None)
            bundle.sheet.mode = mode;
        else
            Singleton<SystemPopup>.Instance.Show($"{text}은(는) 없는 모드입니다.");

        // The field is rewritten from the sheet either way, so an invalid entry falls back to the
        // previous mode.
        modeField.text = bundle.sheet.mode.ToString();
    }

    private void OnEndEditLevel(string text)
    {
        if (bundle == null) return;

        // Any integer is accepted here, including negative numbers; only non-numeric text is
        // rejected with a popup.
        if (int.TryParse(text.Trim(), out int level))
            bundle.sheet.level = level;
        else
            Singleton<SystemPopup>.Instance.Show("레벨은 숫자로 입력해주세요.");

        levelField.text = bundle.sheet.level.ToString();
    }
}
