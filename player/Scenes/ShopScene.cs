// Scene Shop (additive): the shop.
using UnityEngine;

public static partial class Game
{
    static void BuildShop()
    {
    }
}
