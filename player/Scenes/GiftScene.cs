// Scene Gift: GiftMusic, the BINGO song's gift.
using UnityEngine;

public static partial class Game
{
    static void BuildGift()
    {
    }
}
