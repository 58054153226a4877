using UnityEngine;

/// <summary>
/// 에디터의 단노트 (정지 중 우클릭으로 삭제)
/// </summary>
public class EditNote : Note
{
    private void Update()
    {
        if (IsRemoveClicked(this))
            OnRemoveNote(false);
    }

    // 정지 중, 창이 없을 때 노트 위에서 우클릭 (롱노트도 같음)
    public static bool IsRemoveClicked(Note note) =>
        Input.GetMouseButtonDown(1) && !Music.Instance.isPlaying && !Windows.isShowing &&
        RectTransformUtility.RectangleContainsScreenPoint(note.rectTransform, Input.mousePosition);

    /// <param name="isRevert">되돌리기로 지우는 경우 (작업 기록을 남기지 않음)</param>
    public void OnRemoveNote(bool isRevert)
    {
        EditGenerator.Instance.EraseNote(this, isRevert);
        Destroy(gameObject);
    }
}
