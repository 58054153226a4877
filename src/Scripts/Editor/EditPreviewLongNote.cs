using UnityEngine;

/// <summary>
/// 드래그 중 누른 위치부터 위로 늘어나는 미리보기 롱노트
/// </summary>
public class EditPreviewLongNote : MonoBehaviour
{
    public RectTransform rect => (RectTransform)transform;
}
