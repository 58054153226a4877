// Scene Timming: the timing calibration.
using UnityEngine;

public static partial class Game
{
    static void BuildTimming()
    {
    }
}
