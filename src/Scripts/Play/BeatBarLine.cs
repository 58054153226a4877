/*
 * Empty component marking the line object that BeatBar turns on or off.
 */
using UnityEngine;

public class BeatBarLine : MonoBehaviour
{

}
