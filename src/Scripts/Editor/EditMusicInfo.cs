/*
 * Edits a song's basic information in a modal panel. Show copies bundle.info into the text fields,
 * registers the window and starts a per-frame coroutine that turns Enter into OnConfirm and Escape
 * into OnCancel. OnConfirm writes the fields back into bundle.info only when every check passes.
 * Close then hides the panel and reports the outcome through the callback given to Show, so Show
 * must run before either handler.
 */
using System;
using System.Collections;
using TMPro;
using UnityEngine;

/// <summary>
/// 노래 기본 정보 (제목, 가수, BPM, 박자, 카테고리) 편집 창
/// </summary>
public class EditMusicInfo : Singleton<EditMusicInfo>
{
    [SerializeField] private GameObject panel;

    [Header("Context")]
    [SerializeField] private TMP_InputField titleField;
    [SerializeField] private TMP_InputField artistField;
    [SerializeField] private TMP_InputField bpmField;
    [SerializeField] private TMP_InputField beatMeterField;
    [SerializeField] private TMP_InputField categoryField;

    private EditMusicBundle bundle;
    private Action<bool> onClose;
    private Coroutine update;
    private bool isNew;

    /// <param name="isNew">정보가 없는 노래 : 취소할 수 없음</param>
    public void Show(bool isNew, EditMusicBundle bundle, Action<bool> onClose)
    {
        this.isNew = isNew;
        this.bundle = bundle;
        this.onClose = onClose;

        var info = bundle.info;
        titleField.text = info.title;
        artistField.text = info.artist;
        bpmField.text = info.bpm.ToString();
        beatMeterField.text = ((int)info.beatMeter + 3).ToString(); // Music.SetupMusic 과 같은 환산
        categoryField.text = info.musicCategory.ToString();

        Windows.OpenWindow(gameObject);
        panel.SetActive(true);

        update = StartCoroutine(IEUpdate());
    }

    private void Close(bool isConfirm)
    {
        // The callback is taken and cleared before it runs, so a callback that calls Show again
        // keeps the callback that the new Show stored.
        var onClose = this.onClose;
        this.onClose = null;
        bundle = null;

        Windows.CloseWindow(gameObject);

        // When Close is reached from Enter or Escape, this stops the coroutine that is running it,
        // and the steps below still finish in this call.
        StopCoroutine(update);
        panel.SetActive(false);

        onClose?.Invoke(isConfirm);
    }

    private IEnumerator IEUpdate()
    {
        while (true)
        {
            // 창을 연 키 입력은 건너뜀
            yield return null;

            if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
            {
                OnConfirm();
            }
            else if (Input.GetKeyDown(KeyCode.Escape))
            {
                OnCancel();
            }
        }
    }

    public void OnConfirm()
    {
        var title = titleField.text.Trim();
        // A failed check shows a popup and returns with the panel still open and bundle.info
        // unchanged, so only the first problem in field order is reported.
        if (string.IsNullOrEmpty(title))
        {
            Singleton<SystemPopup>.Instance.Show("제목을 입력해주세요.");
            return;
        }

        if (!int.TryParse(bpmField.text, out int bpm) || bpm <= 0)
        {
            Singleton<SystemPopup>.Instance.Show("BPM은 0보다 커야 합니다.");
            return;
        }

        if (!int.TryParse(beatMeterField.text, out int beatMeter) || beatMeter <= 0)
        {
            Singleton<SystemPopup>.Instance.Show("박자는 0보다 커야 합니다.");
            return;
        }

        // Enum.TryParse also accepts numeric text such as "99" that names no member, and IsDefined
        // rejects that; letter case is ignored.
        if (!Enum.TryParse(categoryField.text.Trim(), true, out MUSIC_CATEGORY category) || !Enum.IsDefined(typeof(MUSIC_CATEGORY), category))
        {
            Singleton<SystemPopup>.Instance.Show($"{categoryField.text}은(는) 없는 카테고리입니다.");
            return;
        }

        var info = bundle.info;
        info.title = title;
        info.artist = artistField.text.Trim();
        info.bpm = bpm;
        // This undoes the +3 in Show: a field of 4 stores (BEAT_METER)1, so an unchanged field
        // keeps its value.
        info.beatMeter = (BEAT_METER)(beatMeter - 3);
        info.musicCategory = category;

        Close(true);
    }

    public void OnCancel()
    {
        if (isNew) return;

        Close(false);
    }
}
