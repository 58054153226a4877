using UnityEngine;

/// <summary>
/// UpdownSoloButton 이 위아래로 넘기는 패널 하나 (업적, 상점 아이템)
/// </summary>
public interface ISoloButtons<TData>
{
    RectTransform Rect { get; }

    void Setup(TData data);

    /// <summary>
    /// isOn is true when this panel becomes the selected one.
    /// </summary>
    void OnSwitchSelected(bool isOn);
}
