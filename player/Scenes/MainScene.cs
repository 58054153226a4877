// Scene Main: the song select (MainMusicLister) with its panels.
using UnityEngine;

public static partial class Game
{
    static void BuildMain()
    {
    }
}
