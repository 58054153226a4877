/*
 * Drives one character portrait in story dialogue. It uses the talking color when the given
 * speaker side matches this portrait's side, and replays its animation only when the sprite or the
 * position actually changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class StoryCharactor : MonoBehaviour
{
    [SerializeField]
    private bool isLeft;
    [SerializeField]
    private Color talkColor;
    [SerializeField]
    private Color untalkColor;
    public bool isActive { get; private set; }

    private RectTransform rect;
    private Image image;
    private Animation anim;

    void Awake()
    {
        rect = GetComponent<RectTransform>();
        image = GetComponent<Image>();
        anim = GetComponent<Animation>();
    }

    public void SetImage(Sprite sprite, bool isLeft)
    {
        // A null sprite hides the portrait and marks it inactive without playing the animation.
        isActive = sprite != null;
        image.enabled = isActive;
        var existing = image.sprite;
        image.sprite = sprite;
        image.color = (this.isLeft == isLeft) ? talkColor : untalkColor;
        if (sprite != null && existing != sprite)
        {
            anim.Play();
        }
    }

    public void SetPoint(Vector3 localPosition)
    {
        var current = rect.localPosition;
        rect.localPosition = localPosition;
        if (current != rect.localPosition)
        {
            anim.Play();
        }
    }
}
