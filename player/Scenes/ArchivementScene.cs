// Scene Archivement (additive): the achievement list.
using UnityEngine;

public static partial class Game
{
    static void BuildArchivement()
    {
    }
}
