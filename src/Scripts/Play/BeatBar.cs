/*
 * One pooled row of the beat grid. Init caches its RectTransform, and BeatBarManager calls it when
 * the row is created. UpdateBeat shows the bar line only on rows whose index is a multiple of
 * Music.Instance.beatMeter.
 */
using System;
using UnityEngine;
using UnityEngine.UI.Extensions;

public class BeatBar : MonoBehaviour
{
    [SerializeField]
    private BeatBarLine barLine;
    [NonSerialized]
    public RectTransform rect;
    [NonSerialized]
    public int index;

    public virtual void Init()
    {
        rect = GetComponent<RectTransform>();
    }

    public virtual void UpdateBeat()
    {
        // For example, with beatMeter 4, rows 0, 4, 8 and -4 show a line. The C# remainder of -1 %
        // 4 is -1, so row -1 does not.
        bool isBeat = index % Music.Instance.beatMeter == 0;
        barLine.gameObject.SetActive(isBeat);
    }

    public virtual void UpdateKey()
    {
        
    }
}
