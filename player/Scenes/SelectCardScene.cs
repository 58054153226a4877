// Scene SelectCard (additive): the story's card pick (CardSelector).
using UnityEngine;

public static partial class Game
{
    static void BuildSelectCard()
    {
    }
}
