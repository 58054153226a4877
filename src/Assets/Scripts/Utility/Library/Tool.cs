/*
 * Extension methods that reorder an array or list in place by random pair swaps.
 */
using System.Collections.Generic;
using UnityEngine;

public static class Tool
{
    /// <summary>
    /// Performs count swaps of two positions drawn independently, so a swap may pick the same
    /// position twice and change nothing.
    /// </summary>
    public static void Shuffle<T>(this T[] array, int count = 100)
    {
        for (int i = 0; i < count; ++i)
        {
            int n = Random.Range(0, array.Length);
            int m = Random.Range(0, array.Length);
            T temp = array[n];
            array[n] = array[m];
            array[m] = temp;
        }
    }
    public static void Shuffle<T>(this List<T> list, int count = 100)
    {
        for (int i = 0; i < count; ++i)
        {
            int n = Random.Range(0, list.Count);
            int m = Random.Range(0, list.Count);
            T temp = list[n];
            list[n] = list[m];
            list[m] = temp;
        }
    }
}
