using UnityEngine;

/// <summary>
/// 마우스가 올라간 레인, 스냅 라인에 보여주는 미리보기 노트
/// </summary>
public class EditPreviewNote : MonoBehaviour, IEditIndex
{
    public int editIndex { get; set; }
    public RectTransform rect => (RectTransform)transform;
}
