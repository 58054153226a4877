// Scene Option (additive): the options overlay.
using UnityEngine;

public static partial class Game
{
    static void BuildOption()
    {
    }
}
