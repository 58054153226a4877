/*
 * Gives the base CardPanel a copy of the story's held cards. If the story holds none, a single
 * level-1 Pop card is passed with a count of 1, so the list is never empty.
 */
using System.Collections.Generic;
using UnityEngine;

public class BurgerCardPanel : CardPanel
{
    public override void UpdateCardPanel()
    {
        // burger skill
        List<HaveCard> haveCards = new List<HaveCard>();
        // The cards are copied into a new list, so adding the placeholder card leaves the story's
        // own list unchanged.
        for(int i = 0; i < BundlePackage.story.value.haveCards.Count; i++)
            haveCards.Add(BundlePackage.story.value.haveCards[i]);

        int count = haveCards.Count;
        if(count <= 0)
        {
            count = 1;
            haveCards.Add(new HaveCard(BundlePackage.resourceBundle.GetCard(CARD.Pop, 1)));
        }
        SetupCardList(haveCards, count);
    }
}
