// Scene FinalEnd: the story's ending. Its clip calls FinalEnd.OnGoTitle at the end (→ Title).
using UnityEngine;

public static partial class Game
{
    static void BuildFinalEnd()
    {
        AddClip(Add<FinalEnd>("FinalEnd").gameObject, "FinalEnd", 5f, "OnGoTitle", true);
    }
}
