/*
 * One category tab with a label, a selection toggle and a lock flag with its overlay.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class MainCategory : MonoBehaviour
{
    [SerializeField] private TMP_Text categoryText = null;
    [SerializeField] private Toggle toggle = null;
    [SerializeField] private GameObject lockImage = null;

    public bool isLocked { get; private set; }

    public void Setup(string categoryName)
    {
        categoryText.text = categoryName;
    }

    public void OnSelectCategory()
    {
        toggle.isOn = true;
    }

    /// <summary>
    /// The flag and the lock image are always set together.
    /// </summary>
    public void SwitchLock(bool isLocked)
    {
        this.isLocked = isLocked;
        lockImage.SetActive(isLocked);
    }
}
