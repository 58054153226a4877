/*
 * Shows exactly one of two objects: enable when the toggle is on, disable when it is off.
 */
using UnityEngine;

public class StageToggle : MonoBehaviour
{
    [SerializeField]
    private GameObject disable;
    [SerializeField]
    private GameObject enable;

    public void SwitchToggle(bool isOn)
    {
        disable.SetActive(isOn == false);
        enable.SetActive(isOn == true);
    }
}
