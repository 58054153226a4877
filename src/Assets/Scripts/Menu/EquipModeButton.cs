/*
 * Drives a toggle's on state to show whether its mode is applied.
 */
using UnityEngine;
using UnityEngine.UI;

public class EquipModeButton : UIButton
{
    [SerializeField] private Toggle modeToggle = null;

    public void SwitchSelected(bool isOn)
    {
        modeToggle.isOn = isOn;
    }
}
