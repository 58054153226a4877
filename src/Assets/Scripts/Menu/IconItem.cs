/*
 * One entry in the user-icon list. It holds its ID, shows the matching sprite and an equipped
 * mark, and sends its ID to the callback supplied in Setup when it is equipped.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class IconItem : UIButton
{
    [Header("UserIcon")]
    [SerializeField] private Image iconImage;
    [SerializeField] private GameObject equipIcon;

    private Action<string> onEquipIcon;

    public string ID { get; private set; }

    public void Setup(ICON_TYPE type, string id, Action<string> onEquipIcon)
    {
        this.ID = id;
        // The sprite is looked up by the lowercased type name and ID.
        iconImage.sprite = BundlePackage.resourceBundle.GetIcon(type.ToString().ToLower(), id.ToLower());
        this.onEquipIcon = onEquipIcon;
    }

    public void SwitchEquip(bool isOn)
    {
        equipIcon.SetActive(isOn);
    }

    public void OnEquipIcon()
    {
        // Does nothing when no callback was supplied.
        onEquipIcon?.Invoke(ID);
    }
}
