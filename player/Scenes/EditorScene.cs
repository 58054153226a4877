// Scene Editor: the chart editor (nothing loads it; started by name).
using UnityEngine;

public static partial class Game
{
    static void BuildEditor()
    {
    }
}
