/*
 * Beat bar manager for the editor, inheriting all behaviour unchanged.
 */
using UnityEngine;
using TMPro;

public class EditBeatBarManager : BeatBarManager
{
}
