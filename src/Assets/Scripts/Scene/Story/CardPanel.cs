/*
 * Shows the player's owned story cards in a panel that is rebuilt each time it opens. SwitchPanel
 * toggles visibility, and UpdateCardPanel refills the panel from the story save through
 * SetupCardList.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 보유한 스토리 카드 목록 (Tab 을 누르고 있는 동안 표시)
/// </summary>
public class CardPanel : MonoBehaviour
{
    [SerializeField]
    private GameObject panel = null;
    [SerializeField]
    private Transform cardParent = null;
    [SerializeField]
    private EquipCardObject cardPrefab = null;

    private List<EquipCardObject> cardObjects = new List<EquipCardObject>();
    private bool isShowing;

    private void Start()
    {
        panel.SetActive(isShowing);
    }

    public void SwitchPanel(bool isOn)
    {
        // A call with the unchanged state returns early, so the list is not rebuilt while the
        // panel stays open.
        if (isShowing == isOn)
            return;

        isShowing = isOn;
        panel.SetActive(isOn);

        if (isOn)
            UpdateCardPanel();
    }

    public virtual void UpdateCardPanel()
    {
        var haveCards = BundlePackage.story.value.haveCards;
        SetupCardList(haveCards, haveCards.Count);
    }

    /// <summary>
    /// 앞에서부터 count 장의 카드를 보여줌
    /// </summary>
    protected void SetupCardList(List<HaveCard> haveCards, int count)
    {
        // Every earlier card object is destroyed before rebuilding, so no stale or duplicate
        // entries remain.
        foreach (var card in cardObjects)
            Destroy(card.gameObject);
        cardObjects.Clear();

        // count is capped by the list length, so a larger count simply shows every card.
        for (int i = 0; i < count && i < haveCards.Count; i++)
        {
            var card = Instantiate(cardPrefab, cardParent);
            card.Setup(BundlePackage.resourceBundle.GetCard(haveCards[i].id, haveCards[i].level));
            card.SwitchSelected(false);
            cardObjects.Add(card);
        }
    }
}
