/*
 * List entry for the file picker that tints itself on hover and press, and reports presses and
 * double clicks through the callback given in Setup. A static event links every entry that has run
 * Setup, so pressing one resets all highlights before it marks itself as the static selectedFile.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class EditFile : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerClickHandler
{
    [SerializeField] private Image selectedImage;
    [SerializeField] private Text fileNameText;

    [SerializeField] private Color overlayColor;
    [SerializeField] private Color selectedColor;

    /// <summary>
    /// Each set-up entry subscribes in Setup and unsubscribes in OnDestroy, so destroyed entries
    /// are not called.
    /// </summary>
    private static Action onDeselectedAll;
    private static EditFile selectedFile;

    private Action<string, bool> onSelected;
    /// <summary>
    /// Seconds left in the double-click window, counted down to 0 by Update.
    /// </summary>
    private float clickTime;

    public void Setup(string fileName, Action<string, bool> onSelected)
    {
        fileNameText.text = fileName;
        this.onSelected = onSelected;

        selectedImage.color = Color.white;

        onDeselectedAll += OnDeselected;
    }

    private void Update()
    {
        clickTime = Mathf.Clamp(clickTime - Time.deltaTime, 0f, 1f);
    }

    private void OnDestroy()
    {
        onDeselectedAll -= OnDeselected;
    }

    private void OnDeselected()
    {
        selectedImage.color = Color.white;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        // Hover leaves the selected entry's colour alone.
        if (selectedFile == this) return;

        selectedImage.color = overlayColor;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (selectedFile == this) return;

        selectedImage.color = Color.white;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // A press always sends a single-click report first; OnPointerClick may then add a
        // double-click report.
        onDeselectedAll();

        selectedFile = this;
        selectedImage.color = selectedColor;
        onSelected?.Invoke(fileNameText.text, false);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // The first click opens a 1 second window, and a click while clickTime is above 0 counts
        // as a double. Example: a click at 0.0 s sets 1; a click at 0.4 s finds about 0.6 and
        // reports a double; a click at 1.2 s finds 0 and opens a new window.
        if (clickTime <= 0f)
        {
            clickTime = 1f;
            return;
        }
        onSelected?.Invoke(fileNameText.text, true);
    }
}
