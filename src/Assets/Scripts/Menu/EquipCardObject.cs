/*
 * Shows one card slot: either the card's picture, frame, name and description, or a question mark
 * for an empty slot. Setup and Question each switch between the same two panels. The selection
 * highlight is toggled separately.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 카드 한 장 표시 (그림, 테두리, 이름, 설명), 비어있는 칸은 물음표
/// </summary>
public class EquipCardObject : MonoBehaviour
{
    [SerializeField] private GameObject content = null;
    [SerializeField] private GameObject questionPanel = null;
    [SerializeField] private GameObject selectedPanel = null;

    [Header("Card")]
    [SerializeField] private Image cardImage = null;
    [SerializeField] private Image frameImage = null;
    [SerializeField] private TMP_Text nameText = null;
    [SerializeField] private TMP_Text descriptionText = null;

    public void Setup(Card card)
    {
        content.SetActive(true);
        questionPanel.SetActive(false);

        cardImage.sprite = card.sprite;
        frameImage.sprite = BundlePackage.resourceBundle.GetCardFrame(card.type);
        nameText.text = card.name;
        // The description is a format string, so a "{0}" in it is replaced by the card's value at
        // its current level.
        descriptionText.text = string.Format(card.description, card.Value);
    }

    public void Question()
    {
        content.SetActive(false);
        questionPanel.SetActive(true);
    }

    public void SwitchSelected(bool isOn)
    {
        selectedPanel.SetActive(isOn);
    }
}
