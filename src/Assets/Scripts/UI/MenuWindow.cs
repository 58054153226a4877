/*
 * Keyboard-driven menu that links its buttons into a navigation graph and sends each frame's key
 * input to the selected button. On enable it builds the links once through InitButton, resets
 * every button, and then restores the old selection or picks a new one. Update passes input
 * through the delays and lock in IsUpdate, then submits on Return, closes through OnCloseForce on
 * Escape or an extra close key, or else moves lastSelected along the arrow links. Selection state
 * lives in lastSelected, and firstIndex is a one-shot request for a specific starting button.
 */
using System.Linq;
using UnityEngine;

public class MenuWindow : MonoBehaviour
{
    public enum LAYOUT
    {
        Vertical,
        Horizontal,
        Grid,
    }
    
    [SerializeField] private bool isMuteCloseAudio;
    [SerializeField] private bool isCloseOptionAudio;
    [SerializeField] private bool alwayFirstSelect;
    [SerializeField] private bool isPressedInput;
    [SerializeField] private bool isHorizontalBracket;
    [Header("Buttons")]
    [SerializeField] protected LAYOUT layout;
    [SerializeField] protected int layoutColumn = 1;
    [SerializeField] protected UIButton[] buttons;
    [HideInInspector]
    public int firstIndex = -1;
    [Header("Event")]
    [SerializeField] private UnityEngine.Events.UnityEvent onClose;

    protected UIButton lastSelected;

    protected float inputDelayTime;
    protected float cancelDelayTime;
    protected KeyCode[] otherCloseKeys = new KeyCode[0];
    protected bool isLockUpdate;
    protected bool isInitButton;

    protected void OnEnable()
    {
        if (!isInitButton)
            InitButton(false);

        isLockUpdate = false;
        // Input is ignored for the first 0.1 s after enabling and close keys for 0.2 s; IsUpdate
        // counts both down.
        inputDelayTime = 0.1f;
        cancelDelayTime = 0.2f;

        foreach (var b in buttons)
        {
            b.Init();
            b.OnDeselect();
        }

        // A fresh selection is made when nothing was selected yet, when alwayFirstSelect forces
        // the first button, or when firstIndex was set. Otherwise the previous button is
        // highlighted again, because the loop above deselected it.
        if (lastSelected == null || alwayFirstSelect || firstIndex >= 0)
        {
            if (alwayFirstSelect || firstIndex < 0)
                firstIndex = 0;

            // Indexes only active buttons in hierarchy order, so firstIndex 1 means the second
            // visible button, not buttons[1].
            lastSelected = buttons.Where(b => b.isActive).OrderBy(b => b.transform.GetSiblingIndex()).ToArray()[firstIndex];
            lastSelected.OnSelect();
            firstIndex = -1;
            return;
        }

        lastSelected.OnSelect();
    }

    /// <summary>
    /// Builds the arrow links once. With the default false, inactive buttons are still linked, and
    /// the arrow handlers in UIButton refuse to move onto them. All indices below refer to the
    /// sibling-ordered array, not the serialized one.
    /// </summary>
    protected virtual void InitButton(bool isActiveOnly = false)
    {
        isInitButton = true;
        // A column count under 1 would divide by zero in the grid math, so it is raised to 1.
        layoutColumn = layoutColumn < 1 ? 1 : layoutColumn;
        var activeButton = buttons.Where(b => isActiveOnly ? b.isActive : true).OrderBy(b => b.transform.GetSiblingIndex()).ToArray();
        var lastIndex = activeButton.Length - 1;

        for (int i = 0; i < activeButton.Length; i++)
        {
            int up = -1, down = -1, left = -1, right = -1;

            switch (layout)
            {
                case LAYOUT.Grid:
                    // Example with 3 columns and 7 buttons, where the last row holds only index 6:
                    // index 1 links up to 4 because that row has no column 1, down to 4, left to 0
                    // and right to 2. Index 0 links left to 2 and up to 6. Index 6 links down to
                    // 0, and left and right both to itself.
                    var currentRow = i / layoutColumn;
                    var currentColumn = i % layoutColumn;

                    var previousRow = i - 1 < 0 ? -1 : (i - 1) / layoutColumn;
                    // Past the last button, nextRow becomes the button count, which never equals a
                    // row number, so the right link of the last button wraps to its row start.
                    var nextRow = i + 1 > lastIndex ? activeButton.Length : (i + 1) / layoutColumn;

                    var maxColumn = layoutColumn - 1;
                    var remainingColumn = (layoutColumn * (lastIndex / layoutColumn)) + currentColumn; // 남은 줄에서 현재 열에 있는게 몇번째 번호인지
                    remainingColumn = remainingColumn > lastIndex ? remainingColumn - layoutColumn : remainingColumn; // 남은 줄에 해당 열에 없이 끝나버리면 그 전 줄
                    
                    up = i - layoutColumn < 0 ? remainingColumn : i - layoutColumn; // 현재 인덱스에서 칸수만큼 빼서 음수면 [열]의 마지막 인덱스
                    down = i + layoutColumn > lastIndex ? currentColumn : i + layoutColumn; // 현재 인덱스에서 칸수만큼 더해서 큰수면 [열]의 첫번째 인덱스
                    // At a row start, left wraps to the last cell of that row, or to the final
                    // button when the row is short.
                    left = previousRow == currentRow ? i - 1 : i + maxColumn <= lastIndex ? i + maxColumn : lastIndex;
                    right = nextRow == currentRow ? i + 1 : i - currentColumn;
                    break;
                case LAYOUT.Vertical:
                    // Vertical and horizontal layouts wrap at both ends; the unused directions
                    // stay -1.
                    up = i - 1 < 0 ? lastIndex : i - 1;
                    down = i + 1 > lastIndex ? 0 : i + 1;
                    break;
                case LAYOUT.Horizontal:
                    left = i - 1 < 0 ? lastIndex : i - 1;
                    right = i + 1 > lastIndex ? 0 : i + 1;
                    break;
            }

            // A negative target means no link, so that direction is left unset.
            if (up >= 0) activeButton[i].SetNavigation(activeButton[up], KeyCode.UpArrow);
            if (down >= 0) activeButton[i].SetNavigation(activeButton[down], KeyCode.DownArrow);
            if (left >= 0) activeButton[i].SetNavigation(activeButton[left], KeyCode.LeftArrow);
            if (right >= 0) activeButton[i].SetNavigation(activeButton[right], KeyCode.RightArrow);
        }
    }

    public virtual void SwitchLockUpdate(bool isLock)
    {
        isLockUpdate = isLock;
    }

    /// <summary>
    /// Both timers run down even while updates are locked, because the countdown comes before the
    /// lock check. The result is false during the input delay, while locked, when no key is held,
    /// or while Fader.isFading is set.
    /// </summary>
    protected bool IsUpdate()
    {
        inputDelayTime = Mathf.Clamp(inputDelayTime - Time.deltaTime, 0f, 1f);
        cancelDelayTime = Mathf.Clamp(cancelDelayTime - Time.deltaTime, 0f, 1f);

        if (inputDelayTime > 0f)
            return false;

        if (isLockUpdate || !Input.anyKey || Fader.isFading)
            return false;

        return true;
    }

    protected void Update()
    {
        if (!IsUpdate())
            return;

        // Only one action runs per frame: Return takes priority over Escape, and Escape over
        // arrows and extra close keys.
        if (Input.GetKeyDown(KeyCode.Return))
        {
            lastSelected?.OnSubmit();
            return;
        }
        else if (Input.GetKeyDown(KeyCode.Escape))
        {
            // An Escape pressed before the 0.2 s close delay ends does nothing, and arrows are not
            // read in that frame.
            if (onClose != null && cancelDelayTime <= 0f)
            {
                OnCloseForce();
                return;
            }
        }
        else
        {
            var isOtherClose = false;

            // otherCloseKeys starts empty, so only Escape closes unless a subclass fills it.
            foreach (var key in otherCloseKeys)
            {
                if (Input.GetKeyDown(key))
                {
                    isOtherClose = true;
                    break;
                }
            }

            if (isOtherClose && onClose != null && cancelDelayTime <= 0f)
            {
                OnCloseForce();
                return;
            }

            var arrow = InputPressed.UpdateArrow(isPressedInput, isHorizontalBracket);

            // Move returns the newly highlighted button, or the same one when the move is blocked,
            // so lastSelected follows the highlight.
            if (arrow != KeyCode.None)
                lastSelected = lastSelected?.Move(arrow);
        }        
    }

    /// <summary>
    /// Runs the close event first, then plays the close-option sound if that flag is set, else the
    /// confirm sound unless it is muted.
    /// </summary>
    protected virtual void OnCloseForce()
    {
        onClose?.Invoke();

        if (isCloseOptionAudio)
            AudioManager.Instance.PlaySe(AudioManager.SE.CloseOption, true);
        else if (!isMuteCloseAudio)
            AudioManager.Instance.PlaySe(AudioManager.SE.ConfirmButton);
    }

    /// <summary>
    /// Blocks input until SwitchLockUpdate(false) or the next OnEnable clears the lock.
    /// </summary>
    public void OnClosingAllPanel()
    {
        isLockUpdate = true;
    }
}
