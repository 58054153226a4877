/*
 * Runs the equip window, which shows equipped card slots, a selectable card list and mode toggles,
 * all redrawn from BundlePackage.closet by UpdateEquip. OnEquipCard toggles a card on or off with
 * a limit of three equipped cards, and OnSubmitMode flips a mode. Each change is followed by a
 * full redraw, and the closet is saved when the window closes.
 */
using UnityEngine;

[RequireComponent(typeof(Animation))]
public class EquipManager : MenuWindow
{
    [SerializeField] private EquipCardObject showCard = null;
    [SerializeField] private EquipCardObject[] equipCards = null;
    
    [SerializeField] private EquipCardObject[] listCards = null;
    [SerializeField] private EquipModeButton[] modeButtons = null;

    private Animation anim;

    protected void Start()
    {
        otherCloseKeys = new KeyCode[] { KeyCode.Space };
    }

    protected void OnEnable()
    {
        // Assigned before base.OnEnable so the value is already in place when the base setup runs.
        firstIndex = 4;

        base.OnEnable();

        if (anim == null)
            anim = GetComponent<Animation>();

        // List card i is bound to equip card i from the resource bundle. OnSelectedCard and
        // OnEquipCard rely on the same index mapping.
        for (int i = 0; i < listCards.Length; i++)
            listCards[i].Setup(BundlePackage.resourceBundle.GetEquipCard(i));

        inputDelayTime = 0.2f;
        UpdateEquip();

        anim.Play("OpenEquip");
        AudioManager.Instance.PlaySe(AudioManager.SE.OpenDoor);

        Windows.OpenWindow(this.gameObject);
    }

    protected void OnDisable()
    {
        isLockUpdate = false;

        Windows.CloseWindow(this.gameObject);
    }

    protected void Update()
    {
        if (!StoryTutorial.isShowTutorial)
            base.Update();
    }

    public void OnOpenEquip()
    {
        this.gameObject.SetActive(true);
    }

    public void OnCloseEquip()
    {
        isLockUpdate = true;

        BundlePackage.closet.Save();

        anim.Play("CloseEquip");
        AudioManager.Instance.PlaySe(AudioManager.SE.CloseDoor);
    }

    private void OnEndClose()
    {
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// Fills the equip slots in jenihunCard order and shows a placeholder in unused slots. For
    /// example, with two cards equipped and three slots, slot 2 shows Question.
    /// </summary>
    private void UpdateEquip()
    {
        for (int i = 0; i < equipCards.Length; i++)
        {
            if (BundlePackage.closet.jenihunCard.Count > i)
            {        
                equipCards[i].Setup(BundlePackage.resourceBundle.GetCardEquip(BundlePackage.closet.jenihunCard[i].id));
            }
            else
            {
                equipCards[i].Question();
            }
        }

        for (int i = 0; i < listCards.Length; i++)
            listCards[i].SwitchSelected(BundlePackage.closet.IsEquipCard(BundlePackage.resourceBundle.GetEquipCard(i)));

        // Mode button i is matched to MODE value i, so the button order must follow the enum
        // order.
        for (int i = 0; i < modeButtons.Length; i++)
            modeButtons[i].SwitchSelected(BundlePackage.closet.IsApplyMode((MODE)i));
    }

    public void OnSelectedCard(int index)
    {
        showCard.Setup(BundlePackage.resourceBundle.GetEquipCard(index));
    }

    /// <summary>
    /// Toggles the card. An equipped card is unequipped, and an unequipped card is equipped only
    /// while fewer than three are equipped.
    /// </summary>
    public void OnEquipCard(int index)
    {
        var card = BundlePackage.resourceBundle.GetEquipCard(index);
        if (!BundlePackage.closet.IsEquipCard(card))
        {
            // At three equipped cards, a popup appears and the method returns before redrawing, so
            // nothing changes.
            if (BundlePackage.closet.jenihunCard.Count >= 3)
            {
                Singleton<SystemPopup>.Instance.Show("최대 3장까지만 선택할 수 있습니다.");
                return;
            }

            BundlePackage.closet.EquipCard(card);
        }
        else
        {
            BundlePackage.closet.UnEquipCard(card);
        }           

        UpdateEquip();
    }

    public void OnSubmitMode(int index)
    {
        BundlePackage.closet.SwitchApplyMode(index);
        UpdateEquip();
    }
}
