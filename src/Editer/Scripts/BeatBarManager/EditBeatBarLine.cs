/*
 * One snap line of the editor beat bar. It tints its event image while hovered and the music is
 * stopped. It also places a note preview at the hovered key column, at this line's height, using
 * the column lookup supplied by Init.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class EditBeatBarLine : BeatBarLine, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField] protected Image lineImage;
    [SerializeField] private Image eventImage;

    public delegate void VerticalData(out int index, out float positionX);

    VerticalData onGetVerticalData;
    RectTransform handlerTransform;
    Color activeColor = new Color(1f, 0f, 0f, 0.3f);
    Color deactiveColor = new Color(1f, 0f, 0f, 0f);

    /// <summary>
    /// Must run before SetPreviewPosition or GetPosition, which use the stored transform and
    /// delegate.
    /// </summary>
    public void Init(VerticalData onGetVerticalData)
    {
        handlerTransform = eventImage.GetComponent<RectTransform>();
        this.onGetVerticalData = onGetVerticalData;
    }

    public void UpdateSnapScale(bool isBeat)
    {
        // Only the x scale changes, to 1.2 on a beat; the y scale is kept.
        lineImage.transform.localScale = new Vector3(isBeat ? 1.2f : 1f, lineImage.transform.localScale.y, 1f);
    }

    public void UpdateSnapColor(bool isFirst)
    {
        // Also clears any hover tint.
        lineImage.color = isFirst ? Color.white : new Color(0.7f, 0.7f, 0.7f, 0.5f);
        eventImage.color = deactiveColor;
    }

    /// <summary>
    /// The preview gets its column index and x from the bar and its y from this line's event image.
    /// </summary>
    public void SetPreviewPosition(IEditIndex preview)
    {
        int index = 0;
        float positionX = 0;
        onGetVerticalData(out index, out positionX);

        var vec = Vector3.zero;
        vec.x = positionX;
        vec.y = handlerTransform.position.y;
        preview.rect.position = vec;
        preview.editIndex = index;
    }

    public Vector3 GetPosition()
    {
        return handlerTransform.position;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (!Music.Instance.isPlaying)
            eventImage.color = activeColor;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        eventImage.color = deactiveColor;
    }
}
