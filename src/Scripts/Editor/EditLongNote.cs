using UnityEngine;

/// <summary>
/// 에디터의 롱노트 (정지 중 우클릭으로 삭제)
/// </summary>
public class EditLongNote : LongNote
{
    private void Update()
    {
        if (EditNote.IsRemoveClicked(this))
            OnRemoveNote(false);
    }

    /// <param name="isRevert">되돌리기로 지우는 경우 (작업 기록을 남기지 않음)</param>
    public void OnRemoveNote(bool isRevert)
    {
        EditGenerator.Instance.EraseNote(this, isRevert);
        Destroy(gameObject);
    }
}
