// Scene Gift: GiftMusic, the BINGO song's gift. The gift box's animation opens it at its end.
using UnityEngine;

public static partial class Game
{
    static void BuildGift()
    {
        var gift = Add<GiftMusic>("GiftMusic");
        AddClip(gift.gameObject, "GiftBox", 2f, nameof(GiftMusic.OpenGift), true);
    }
}
