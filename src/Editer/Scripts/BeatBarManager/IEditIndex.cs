using UnityEngine;

/// <summary>
/// 비트 라인 위에 놓이는 편집 대상 (레인 번호와 위치)
/// </summary>
public interface IEditIndex
{
    /// <summary>
    /// Settable, so an item can be moved to another lane.
    /// </summary>
    int editIndex { get; set; }
    RectTransform rect { get; }
}
