// Scene Game: playing a song (NoteGenerator).
using UnityEngine;

public static partial class Game
{
    static void BuildGame()
    {
    }
}
