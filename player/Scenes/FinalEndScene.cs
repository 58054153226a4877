// Scene FinalEnd: the story's ending. Its clip calls FinalEnd.OnGoTitle at the end (→ Title).
using UnityEngine;

public static partial class Game
{
    static void BuildFinalEnd()
    {
        var anim = Add<FinalEnd>("FinalEnd").gameObject.AddComponent<Animation>();
        anim.AddClip(Clip("FinalEnd", 5f, "OnGoTitle"), "FinalEnd");
        anim.playAutomatically = true;
    }
}
