// Scene Result: the play's result (ResultManager).
using UnityEngine;

public static partial class Game
{
    static void BuildResult()
    {
    }
}
