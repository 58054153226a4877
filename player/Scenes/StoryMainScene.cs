// Scene StoryMain: the story campaign's stage map and briefing.
using UnityEngine;

public static partial class Game
{
    static void BuildStoryMain()
    {
    }
}
