using System.Linq;
using TMPro;
using UnityEngine;

/// <summary>
/// 에디터 정보 표시 (노래 제목/시트 이름, 노트 수, 배속, 비트 스냅)
/// </summary>
public class EditInfoUI : Singleton<EditInfoUI>
{
    [SerializeField] private TMP_Text titleText;
    [SerializeField] private TMP_Text noteCountText;
    [SerializeField] private TMP_Text speedText;
    [SerializeField] private TMP_Text beatSnapText;

    private EditMusicBundle bundle;

    public void Setup(EditMusicBundle bundle)
    {
        this.bundle = bundle;

        OnChangedEditorTitle();
        OnChangeNoteCount(bundle.sheet.notes.Select(note => note.ComboCount()).Sum());
        ChangeSpeedText(BundlePackage.user.UserSpeed);
        ChangeBeatSnapText(BundlePackage.user.BeatSnap);
    }

    // 저장하지 않은 변경이 있으면 제목 뒤에 * 표시
    public void OnChangedEditorTitle()
    {
        if (bundle == null) return;

        var sheetName = string.IsNullOrEmpty(bundle.sheet.fileName) ? "새 시트" : bundle.sheet.fileName;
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
}
