// Scene SelectCard (additive): the story's card pick (CardSelector) with its three cards.
using System.Linq;
using UnityEngine;

public static partial class Game
{
    static void BuildSelectCard()
    {
        var selector = Add<CardSelector>("CardSelector");
        selector.Set("cardObjects", Enumerable.Range(0, 3).Select(i => Add<EquipCardObject>("Card" + i, selector.transform)).ToArray());
    }
}
