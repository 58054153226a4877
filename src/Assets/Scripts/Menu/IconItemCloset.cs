/*
 * One entry in the closet strip, holding its ID and unlock state and switching the highlight,
 * equipped mark and lock overlay on and off.
 */
using UnityEngine;
using UnityEngine.UI;


public class IconItemCloset : MonoBehaviour
{
    [SerializeField] private Image iconImage = null;
    [SerializeField] private GameObject selected = null;
    [SerializeField] private GameObject equipIcon = null;
    [SerializeField] private GameObject lockPanel = null;

    private RectTransform rect;
    /// <summary>
    /// Fetches the RectTransform on first access and caches it. It is used for position and width
    /// checks in the strip.
    /// </summary>
    public RectTransform Rect
    {
        get
        {
            if (rect == null)
                rect = GetComponent<RectTransform>();

            return rect;
        }
    }

    public string ID { get; private set; }
    public bool IsUnlock { get; private set; }

    /// <summary>
    /// Only binds the ID and sprite. Lock, highlight and equipped states are set separately by the
    /// strip.
    /// </summary>
    public void Setup(ICON_TYPE type, string id)
    {
        this.ID = id;
        iconImage.sprite = BundlePackage.resourceBundle.GetIcon(type.ToString().ToLower(), id.ToLower());
    }

    /// <summary>
    /// The lock overlay is shown exactly when the item is not unlocked.
    /// </summary>
    public void Unlock(bool isUnlock)
    {
        IsUnlock = isUnlock;
        lockPanel.SetActive(!isUnlock);
    }

    public void SwitchSelected(bool isOn)
    {
        selected.SetActive(isOn);
    }

    public void SwitchEquip(bool isOn)
    {
        equipIcon.SetActive(isOn);
    }
}
