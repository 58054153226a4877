/*
 * Runs the user-icon window. Open fills the title and the owned/total count, builds the icon list
 * when the type changes, applies lock states and marks the equipped icon. Clicking an item calls
 * UpdateEquip with its ID, which equips it, refreshes the user info and saves the closet. F2 opens
 * the nickname dialog and blocks input until 0.1 s after the dialog's callback.
 */
using System.Linq;
using TMPro;
using UnityEngine;

public class IconManager : MenuWindow
{
    [Header("Item")]
    [SerializeField] private Transform itemParent = null;
    [SerializeField] private IconItem itemPrefab = null;

    [Header("Content")]
    [SerializeField] private TMP_Text titleText = null;
    [SerializeField] private TMP_Text countText = null;

    /// <summary>
    /// The type the current buttons were built for. Open rebuilds the list only when this changes.
    /// </summary>
    protected ICON_TYPE managerType;
    protected Animation anim;

    private void Start()
    {
        anim = GetComponent<Animation>();
    }

    protected void OnEnable()
    {
        Windows.OpenWindow(this.gameObject);
        AudioManager.Instance.PlaySe(AudioManager.SE.Card);

        // Open sets managerType before SetActive(true) triggers this method. For icons, the
        // equipped ID's numeric value becomes the start index, which matches its list position
        // when ICON_ID values run 0, 1, 2 and so on.
        firstIndex = managerType == ICON_TYPE.ICON ? (int)BundlePackage.closet.iconID : 0;

        base.OnEnable();
    }

    protected void Update()
    {
        base.Update();

        // F2 is ignored while IsUpdate reports that input is blocked.
        if (!IsUpdate()) return;

        if (Input.GetKeyDown(KeyCode.F2))
        {
            isLockUpdate = true;

            // Input stays locked while the nickname dialog is open, and the lock is released by
            // OnDelayClosed 0.1 s after the dialog's callback.
            Singleton<NickName>.Instance.Open(() => {
                Singleton<UserInfo>.Instance.Setup();
                Invoke("OnDelayClosed", 0.1f);
            });
        }
    }

    private void OnDelayClosed()
    {
        isLockUpdate = false;
    }

    public virtual void Open(ICON_TYPE managerType)
    {        
        // The title is picked by the type's numeric value, and index 0 maps to an empty title.
        titleText.text = new string[] { string.Empty, "타격음", "스킨", "유저 아이콘" }[(int)managerType];
        var count = BundlePackage.user.GetItemCount(managerType);
        // Shows the first value over the second, for example 3/10.
        countText.text = $"{count.Item1}/{count.Item2}";

        var iconIds = new string[0];
        var unlockList = new bool[0];
        var currentId = string.Empty;

        // Only the icon type fills the lists. Any other type leaves iconIds and unlockList empty.
        if (managerType == ICON_TYPE.ICON)
        {
            iconIds = GetIcons().Select(id => id.ToString()).ToArray();
            unlockList = iconIds.Select(id => BundlePackage.user.IsHaveItem((ICON_ID)System.Enum.Parse(typeof(ICON_ID), id))).ToArray();
            currentId = BundlePackage.closet.iconID.ToString();
        }

        ICON_ID[] GetIcons()
        {
            var icons = (ICON_ID[])System.Enum.GetValues(typeof(ICON_ID));
            // COUNT is excluded, so it never appears as an entry.
            return icons.Where(id => id != ICON_ID.COUNT).ToArray();
        }

        if (this.managerType != managerType)
        {
            this.managerType = managerType;
            // Clears the button-init flag when the list is rebuilt.
            isInitButton = false;
            foreach (var item in itemParent.GetComponentsInChildren<IconItem>())
                Destroy(item.gameObject);

            buttons = iconIds.Select(id => Instantiate(itemPrefab, itemParent)).ToArray();

            var index = 0;
            foreach (var iconId in iconIds)
            {
                var target = (IconItem)buttons[index];
                target.name = $"{managerType}_{iconId}";
                // Each item gets UpdateEquip as its callback, so clicking an item passes its ID
                // into UpdateEquip.
                target.Setup(managerType, iconId, UpdateEquip);

                index++;
            }
        }

        // SwitchLock is passed the inverse of ownership, so items the user does not own are shown
        // locked.
        for (int i = 0; i < buttons.Length; i++)
            buttons[i].SwitchLock(!unlockList[i]);

        UpdateEquip(currentId);
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Serves both for showing the saved choice on Open and for equipping a clicked item. In both
    /// cases it moves the mark, equips the icon for the icon type and saves.
    /// </summary>
    protected void UpdateEquip(string currentID)
    {
        var items = buttons.OfType<IconItem>().ToArray();

        foreach (var item in items)
            item.SwitchEquip(false);

        items.FirstOrDefault(b => b.ID == currentID).SwitchEquip(true);

        if (managerType == ICON_TYPE.ICON)
        {
            BundlePackage.closet.EquipItem((ICON_ID)System.Enum.Parse(typeof(ICON_ID), currentID));
            Singleton<UserInfo>.Instance.Setup();
        }

        BundlePackage.closet.Save();
    }

    public void Close()
    {
        AudioManager.Instance.PlaySe(AudioManager.SE.Card);
        // Plays the close animation. OnEndCloseAnim then unregisters the window and deactivates
        // it.
        anim.Play("CenterPanelClose");
    }

    public void OnEndCloseAnim()
    {
        Windows.CloseWindow(this.gameObject);
        this.gameObject.SetActive(false);
    }
}
