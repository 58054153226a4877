/*
 * Selectable menu entry with four optional arrow neighbours, panels for the selected, deselected
 * and locked looks, and a submit event. MenuWindow sets the neighbours through SetNavigation and
 * calls Move for each arrow. Move passes the highlight to an active neighbour and returns
 * whichever button now holds it. OnSelect also records the button in the static selectedButton,
 * which Popup saves and restores around its own buttons.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIButton : MonoBehaviour
{
    /// <summary>
    /// The button that most recently ran OnSelect, shared across all menus.
    /// </summary>
    public static UIButton selectedButton;
    /// <summary>
    /// Changed only by SwitchEnable; arrow moves skip neighbours whose value is false.
    /// </summary>
    public bool isActive { get; private set; } = true;


    [Header("Panel")]
    [SerializeField] protected bool isLocked;
    [SerializeField] private GameObject selectedPanel;
    [SerializeField] private GameObject deselectedPanel;
    [SerializeField] protected GameObject lockPanel;
    [Header("Audio")]
    [SerializeField] protected bool isMuteConfirmAudio;
    [SerializeField] protected bool isSlideAudio;
    [Header("Event")]
    [SerializeField] protected UnityEngine.Events.UnityEvent onSubmit;

    private UIButton buttonUp;
    private UIButton buttonDown;
    private UIButton buttonLeft;
    private UIButton buttonRight;

    protected bool isLockUpdate;

    public virtual void Init()
    {
    }

    public void SwitchEnable(bool isOn)
    {
        gameObject.SetActive(isOn);
        isActive = isOn;
    }

    /// <summary>
    /// Returns this when moves are locked or the key is not an arrow, so callers keep the current
    /// selection.
    /// </summary>
    public UIButton Move(KeyCode arrow)
    {
        if (isLockUpdate)
            return this;

        switch (arrow)
        {
            case KeyCode.UpArrow: return OnArrowUp();
            case KeyCode.DownArrow: return OnArrowDown();
            case KeyCode.LeftArrow: return OnArrowLeft();
            case KeyCode.RightArrow:  return OnArrowRight();
            default: return this;
        }
    }

    /// <summary>
    /// Updates the lock overlay at once, whether or not the button is selected.
    /// </summary>
    public virtual void SwitchLock(bool isLocked)
    {
        this.isLocked = isLocked;

        if (lockPanel != null)
            lockPanel.SetActive(isLocked);
    }

    public void SetNavigation(UIButton button, KeyCode arrow)
    {
        switch (arrow)
        {
            case KeyCode.UpArrow: buttonUp = button; break;
            case KeyCode.DownArrow: buttonDown = button; break;
            case KeyCode.LeftArrow: buttonLeft = button; break;
            case KeyCode.RightArrow: buttonRight = button; break;
        }
    }

    protected virtual UIButton OnArrowUp()
    {
        // A missing or inactive neighbour leaves the highlight here. Otherwise the move sound
        // plays, this button is deselected before the neighbour is selected, and the neighbour is
        // returned. The other three directions follow the same steps.
        if (buttonUp?.isActive ?? false)
        {
            AudioManager.Instance.PlaySe(isSlideAudio ? AudioManager.SE.SlideMove : AudioManager.SE.InputArrow);
            OnDeselect();
            buttonUp.OnSelect();
            return buttonUp;
        }

        return this;
    }

    protected virtual UIButton OnArrowDown()
    {
        if (buttonDown?.isActive ?? false)
        {
            AudioManager.Instance.PlaySe(isSlideAudio ? AudioManager.SE.SlideMove : AudioManager.SE.InputArrow);
            OnDeselect();
            buttonDown.OnSelect();
            return buttonDown;
        }

        return this;
    }

    protected virtual UIButton OnArrowLeft()
    {
        if (buttonLeft?.isActive ?? false)
        {
            AudioManager.Instance.PlaySe(isSlideAudio ? AudioManager.SE.SlideMove : AudioManager.SE.InputArrow);
            OnDeselect();
            buttonLeft.OnSelect();
            return buttonLeft;
        }

        return this;
    }

    protected virtual UIButton OnArrowRight()
    {
        if (buttonRight?.isActive ?? false)
        {
            AudioManager.Instance.PlaySe(isSlideAudio ? AudioManager.SE.SlideMove : AudioManager.SE.InputArrow);
            OnDeselect();
            buttonRight.OnSelect();
            return buttonRight;
        }

        return this;
    }

    public void SwitchLockUpdate(bool isOn)
    {
        isLockUpdate = isOn;
    }

    /// <summary>
    /// The lock panel matches isLocked in both the selected and the deselected state.
    /// </summary>
    public virtual void OnSelect()
    {
        selectedButton = this;

        if (selectedPanel != null)
            selectedPanel.SetActive(true);

        if (lockPanel != null)
            lockPanel.SetActive(isLocked);

        if (deselectedPanel != null)
            deselectedPanel.SetActive(false);
    }

    public virtual void OnDeselect()
    {
        if (selectedPanel != null)
            selectedPanel.SetActive(false);

        if (lockPanel != null)
            lockPanel.SetActive(isLocked);

        if (deselectedPanel != null)
            deselectedPanel.SetActive(true);
    }

    /// <summary>
    /// Locked buttons skip the submit event but still play audio: the locked sound instead of the
    /// confirm sound.
    /// </summary>
    public virtual void OnSubmit()
    {
        if (!isLocked)
            onSubmit?.Invoke();

        OnSubmitAudio();
    }

    protected virtual void OnSubmitAudio()
    {
        if (!isMuteConfirmAudio)
        {
            if (!isLocked)
                AudioManager.Instance.PlaySe(AudioManager.SE.ConfirmButton);
            else
                AudioManager.Instance.PlaySe(AudioManager.SE.Locked);
        }
    }
}
