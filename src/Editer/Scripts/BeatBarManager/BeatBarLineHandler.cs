/*
 * Gives other code access to the edit line assigned in the inspector.
 */
using UnityEngine;

public class BeatBarLineHandler : MonoBehaviour
{
    [SerializeField] private EditBeatBarLine editBeatLine;

    public EditBeatBarLine GetEditNoteLine()
    {
        return editBeatLine;
    }
}
