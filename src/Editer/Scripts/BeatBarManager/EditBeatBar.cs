/*
 * Editor version of a beat bar. Each bar line gets GetVerticalData so it can map the mouse to a
 * key column. UpdateBeat shows as many lines as the user's beat snap and marks measure starts, and
 * UpdateKey shows one vertical line per key.
 */
using UnityEngine;
using TMPro;

public class EditBeatBar : BeatBar
{
    [SerializeField] EditBeatBarLine[] barLines;
    [SerializeField] RectTransform[] verticalLines;
    [SerializeField] TMP_Text barCountText;

    public override void Init()
    {
        base.Init();

        for (int i = 0; i < barLines.Length; i++)
            barLines[i].Init(new EditBeatBarLine.VerticalData(GetVerticalData));

        UpdateKey();
    }

    public override void UpdateBeat()
    {
        var userBeatSnap = BundlePackage.user.BeatSnap;
        var isBeat = index % Music.Instance.beatMeter == 0;

        for (int i = 0; i < barLines.Length; i++)
        {
            // The line at index BeatSnap - 1 is white, and it is widened when the bar starts a
            // measure.
            var isFirst = i == userBeatSnap - 1;

            barLines[i].gameObject.SetActive(i < userBeatSnap);
            barLines[i].UpdateSnapColor(isFirst);
            barLines[i].UpdateSnapScale(isFirst && isBeat);
        }

        if (isBeat)
        {
            // Shows the measure number as index / beatMeter, e.g. index 8 with beatMeter 4 shows
            // 2.
            barCountText.text = (index == 0 ? 0f : (float)index / Music.Instance.beatMeter).ToString();
            barCountText.gameObject.SetActive(true);
        }
        else
        {
            barCountText.gameObject.SetActive(false);
        }
    }

    public override void UpdateKey()
    {
        var currentKeyCount = Music.Instance.keyCount;

        for (int i = 0; i < verticalLines.Length; i++)
            verticalLines[i].gameObject.SetActive(i < currentKeyCount);
    }

    Vector3[] corners = new Vector3[4];

    /// <summary>
    /// Returns the first vertical line whose world-space bottom edge spans the mouse x. If none
    /// does, index ends equal to the line count and positionX stays 0. The corners array is reused
    /// across calls.
    /// </summary>
    void GetVerticalData(out int index, out float positionX)
    {
        var mousePosition = Input.mousePosition;

        index = 0;
        positionX = 0f;

        foreach (var rect in verticalLines)
        {
            rect.GetWorldCorners(corners);

            if (corners[0].x <= mousePosition.x && mousePosition.x <= corners[3].x)
            {
                positionX = rect.transform.position.x;
                break;
            }

            index++;
        }
    }
}
