using UnityEngine;

/// <summary>
/// 목록에서 현재 위치를 보여주는 스크롤 표시 (위가 처음, 아래가 끝)
/// </summary>
public class CustomSlider : MonoBehaviour
{
    [SerializeField] private RectTransform area = null;
    [SerializeField] private RectTransform handle = null;

    public void MoveSlider(int index, int count)
    {
        float rate = count > 1 ? Mathf.Clamp01((float)index / (count - 1)) : 0f;
        float height = area.sizeDelta.y - handle.sizeDelta.y;

        var pos = handle.localPosition;
        pos.y = height * 0.5f - height * rate;
        handle.localPosition = pos;
    }
}
