/*
 * UIButton that also raises inspector-assigned events after the base selected and deselected
 * visuals are applied.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIButtonSelected : UIButton
{
    [SerializeField] protected UnityEngine.Events.UnityEvent onSelected;
    [SerializeField] protected UnityEngine.Events.UnityEvent onDeselected;

    public override void OnSelect()
    {
        base.OnSelect();
        onSelected?.Invoke();
    }

    public override void OnDeselect()
    {
        base.OnDeselect();
        onDeselected?.Invoke();
    }
}
