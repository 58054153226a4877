// Scene FinalEnd: the story's ending.
using UnityEngine;

public static partial class Game
{
    static void BuildFinalEnd()
    {
    }
}
