/*
 * Modal singleton that shows a message with one to three buttons and runs their selection from its
 * own coroutine. The Show overloads chain from three options down to one. The one-option form
 * saves the globally selected UIButton, registers the popup with Windows and starts IEUpdate; the
 * longer forms then add labels, a callback and a higher maxIndex. Choosing a button runs
 * OnSelectButton, which restores the saved selection, reports the index, and releases the popup
 * 0.05 s later so it can be shown again.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using TMPro;

public class Popup : Singleton<Popup>
{
    [SerializeField] private TMP_Text contentText;
    [SerializeField] private GameObject popupPanel;
    [SerializeField] private PopupButton[] buttons;

    public bool IsShowing
    {
        get;
        private set;
    }

    private System.Action<int> callback;
    private System.Action onConfirm;

    private bool isUsePopup;
    private int current;
    private int maxIndex;

    private UIButton oldButton;

    /// <summary>
    /// Single-button form with the default confirmation label.
    /// </summary>
    public void Show(string content)
    {
        Show(content, "확인");
    }

    /// <summary>
    /// The action runs after a button is chosen, in addition to any index callback.
    /// </summary>
    public void Show(string content, System.Action onConfirm)
    {
        if (isUsePopup)
            return;

        Show(content, "확인");
        this.onConfirm = onConfirm;
    }

    /// <summary>
    /// Ignored while a popup is in use. The selection saved here is put back in OnSelectButton,
    /// because highlighting the popup's own buttons overwrites UIButton.selectedButton.
    /// </summary>
    public void Show(string content, string option1)
    {
        if (isUsePopup)
            return;

        oldButton = UIButton.selectedButton;
        isUsePopup = true;
        // All buttons are hidden first; PopupButton.SetText activates again only those given a
        // label.
        ClearButtons();
        contentText.text = content;
        // Cleared so a one-option popup does not reuse a callback from an earlier popup.
        callback = null;

        Windows.OpenWindow(gameObject);
        buttons[0].SetText(option1);

        current = 0;
        maxIndex = 0;
        popupPanel.SetActive(true);
        // The coroutine runs synchronously up to its first wait, so the longer overloads still
        // activate their extra buttons before it counts them.
        StartCoroutine(IEUpdate());
    }

    public void Show(string content, string option1, string option2, System.Action<int> callback)
    {
        if (isUsePopup)
            return;

        Show(content, option1);
        this.callback = callback;
        buttons[1].SetText(option2);
        maxIndex = 1;
    }

    public void Show(string content, string option1, string option2, string option3, System.Action<int> callback)
    {
        if (isUsePopup)
            return;

        Show(content, option1, option2, callback);
        buttons[2].SetText(option3);
        maxIndex = 2;
    }

    /// <summary>
    /// Runs the index callback, then the one-shot onConfirm. The popup stays registered and blocked
    /// until OnResetUse fires 0.05 s later, so Show calls in that gap are ignored.
    /// </summary>
    public void OnSelectButton(int index)
    {
        UIButton.selectedButton = oldButton;
        callback?.Invoke(index);

        if (onConfirm != null)
        {
            onConfirm?.Invoke();
            onConfirm = null;
        }

        popupPanel.SetActive(false);
        Invoke("OnResetUse", 0.05f);
    }

    private void OnResetUse()
    {
        Windows.CloseWindow(gameObject);
        isUsePopup = false;
    }

    private void ClearButtons()
    {
        foreach (var b in buttons)
            b.gameObject.SetActive(false);
    }

    private void SelectButton()
    {
        for (int i = 0; i < buttons.Length; i++)
        {
            if (current == i)
                buttons[i].OnSelect();
            else
                buttons[i].OnDeselect();
        }
    }

    private IEnumerator IEUpdate()
    {
        IsShowing = true;
        SelectButton();

        var isQuit = false;
        yield return new WaitForSeconds(0.15f);

        // Counted after the 0.15 s wait, by which time the calling overload has activated any
        // second or third button.
        var maxButtonCount = buttons.Where(b => b.gameObject.activeSelf).Count();
        while (!isQuit)
        {
            if (Input.GetKeyDown(KeyCode.LeftArrow) && current > 0)
            {
                AudioManager.Instance.PlaySe(AudioManager.SE.SlideMove);
                current--;
                SelectButton();
            }
            else if (Input.GetKeyDown(KeyCode.RightArrow) && current < maxButtonCount - 1)
            {
                AudioManager.Instance.PlaySe(AudioManager.SE.SlideMove);
                // Clamped to maxIndex as well as to the visible count.
                current = Mathf.Clamp(current + 1, 0, maxIndex);
                SelectButton();
            }
            else if (Input.GetKeyDown(KeyCode.Return))
            {
                AudioManager.Instance.PlaySe(AudioManager.SE.ConfirmButton);
                SelectButton();
                // Waits one frame after the highlight before closing.
                yield return null;
                OnSelectButton(current);
                isQuit = true;
            }
            else if (Input.GetKeyDown(KeyCode.Escape))
            {
                AudioManager.Instance.PlaySe(AudioManager.SE.ConfirmButton);
                // Escape picks the last option, e.g. index 1 in a two-option popup.
                OnSelectButton(maxIndex);
                isQuit = true;
            }

            yield return null;
        }

        IsShowing = false;
    }
}
