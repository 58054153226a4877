/*
 * A SystemPopup that also registers itself as Instance2 and freezes its "SystemPopup" animation
 * while NoteGenerator reports the game paused, restoring speed 1 on unpause.
 */
using UnityEngine;

public class StorySystemPopup : SystemPopup
{
    public static StorySystemPopup Instance2 { get; private set; } 

    protected new void Awake()
    {
        base.Awake();
        Instance2 = this;
    }

    protected new void Start()
    {
        base.Start();
        NoteGenerator.Instance.onPauseGame += OnPauseGame;
        NoteGenerator.Instance.onUnpauseGame += OnUnpauseGame;
    }

    void OnPauseGame()
    {
        anim["SystemPopup"].speed = 0;
    }

    void OnUnpauseGame()
    {
        anim["SystemPopup"].speed = 1;
    }
}
