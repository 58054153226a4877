/*
 * Wraps a gear toggle with its off and on images. Setup swaps both sprites, and GetButton exposes
 * the toggle.
 */
using UnityEngine;
using UnityEngine.UI;

public class GearButton : MonoBehaviour
{
    [SerializeField]
    private Toggle button;
    [SerializeField]
    private Image off;
    [SerializeField]
    private Image on;

    public Toggle GetButton()
    {
        return button;
    }

    public void Setup(Sprite offSprite, Sprite onSprite)
    {
        off.sprite = offSprite;
        on.sprite = onSprite;
    }
}
