// Scene StoryGame: playing a story stage (StoryGenerator).
using UnityEngine;

public static partial class Game
{
    static void BuildStoryGame()
    {
    }
}
