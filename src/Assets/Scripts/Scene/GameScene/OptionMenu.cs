/*
 * Shows only the buttons meant for the current Option.scene. It disables every button, then
 * re-enables the button set of the matching entry and moves those buttons to the end of the
 * sibling order. Base setup then runs with isActiveOnly true.
 */
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class OptionMenu : MenuWindow
{
    [Serializable]
    private class TypeButton
    {
        public Option.SCENE type;
        public UIButton[] buttons;
    }

    [SerializeField]
    private TypeButton[] typeButtons;
    
    protected override void InitButton(bool isActiveOnly)
    {
        foreach (var g in buttons) g.SwitchEnable(false);

        // First() throws when no entry matches Option.scene, so every scene this menu opens in
        // needs an entry.
        var sceneButtons = typeButtons.Where(t => t.type == Option.scene).First().buttons;
        foreach(var g in sceneButtons)
        {
            g.SwitchEnable(true);
            g.transform.SetAsLastSibling();
        }

        base.InitButton(true);    
    }
}
