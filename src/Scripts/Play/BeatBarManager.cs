/*
 * Recycles a small set of BeatBar rows under a scrolling RectTransform, so only rows overlapping
 * the 1080-unit view exist. Setup returns all shown rows to the pool and lays out fresh rows
 * starting from the view's bottom edge. It must run before OnMove, because it sets cellSize and
 * viewSize. OnMove compares moveRect's y with the previous call to find the direction. It then
 * moves rows that left the view from one end of the deque to the other.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public class BeatBarManager : MonoBehaviour
{
    [SerializeField]
    private RectTransform viewRect;
    [SerializeField]
    private RectTransform beatParent;
    [SerializeField]
    private BeatBar beatPrefab;
    [SerializeField]
    protected float heightOffset;

    /// <summary>
    /// storage holds inactive pooled rows. showing stays ordered by index, with the lowest at the
    /// front and the highest at the back.
    /// </summary>
    private Queue<BeatBar> storage;
    private Deque<BeatBar> showing;

    private float beforePosition;
    private float cellSize;
    private float viewSize;

    private RectTransform moveRect;

    private void Awake()
    {
        storage = new Queue<BeatBar>();
        showing = new Deque<BeatBar>();
        moveRect = GetComponent<RectTransform>();
    }

    private void CreateBeat()
    {
        BeatBar beat = Instantiate(beatPrefab, beatParent);
        beat.Init();
        storage.Enqueue(beat);
    }

    private BeatBar GetBeat()
    {
        // The pool grows on demand, so rows are only ever created here and never destroyed.
        if (storage.Count <= 0) CreateBeat();
        storage.Peek().gameObject.SetActive(true);
        return storage.Dequeue();
    }

    public void Setup()
    {
        cellSize = Music.BEAT_HEIGHT;
        viewSize = 1080;

        foreach (var beat in showing)
        {
            beat.gameObject.SetActive(false);
            storage.Enqueue(beat);
        }
        showing.Clear();

        // One row more than fits, to cover partial rows at the edges. For example, with a cell of
        // 100, 1080/100 = 10.8 rounds up to 11, plus 1 gives 12 rows.
        int cellNum = Mathf.CeilToInt(viewSize / Music.BEAT_HEIGHT) + 1;
        // The view's bottom in content space is -moveRect.y + heightOffset. For example, y = -250,
        // offset 0 and cell 100 give index 2.
        int startIndex = Mathf.FloorToInt((-moveRect.localPosition.y + heightOffset) / cellSize);
        for (int i = 0; i < cellNum; i++)
        {
            var beat = GetBeat();
            int index = startIndex + i;

            beat.index = index;
            beat.rect.localPosition = new Vector3(0, index * cellSize);
            beat.rect.sizeDelta = new Vector2(beat.rect.sizeDelta.x, cellSize);

            beat.UpdateBeat();
            showing.AddBack(beat);
        }
    }

    public void OnMove()
    {
        // A y that fell or stayed the same means the view moves up the content. Front rows then
        // fall below it and are recycled to the top.
        bool isDown = beforePosition >= moveRect.localPosition.y;
        for (int i = 0; i < showing.Count; i++)
        {
            var target = isDown ? showing.PeekFront() : showing.PeekBack();
            var end = isDown ? showing.PeekBack() : showing.PeekFront();

            // The first row still visible ends the pass. The loop bound means each row moves at
            // most once per call.
            if (IsInside(target.rect)) break;

            var moveDir = isDown ? Vector3.up : Vector3.down;
            // If the opposite end is still visible, the row goes one cell past it. Otherwise the
            // jump was larger than the view, and the row is re-anchored at the view edge.
            if (IsInside(end.rect))
            {
                target.rect.localPosition = end.rect.localPosition + (moveDir * cellSize);
                target.index = end.index + (isDown ? 1 : -1);
            }

            else
            {
                // The anchor is the bottom edge when moving down and the top edge (plus viewSize)
                // when moving up. Following rows then chain from it through the branch above.
                int startIndex = Mathf.FloorToInt((-moveRect.localPosition.y + heightOffset + (isDown ? 0 : viewSize)) / cellSize);
                target.rect.localPosition = Vector3.up * (startIndex * cellSize);
                target.index = startIndex;
            }

            target.UpdateBeat();
            if (isDown) showing.AddBack(showing.PopFront());
            else showing.AddFront(showing.PopBack());
        }
        // Stored so the next call can find the direction.
        beforePosition = moveRect.localPosition.y;
    }

    private bool IsInside(RectTransform cell)
    {
        float start = -moveRect.localPosition.y + heightOffset;
        float end = start + viewSize;

        float cellStart = cell.localPosition.y;
        float cellEnd = cellStart + cellSize;

        // Overlap test with open edges, so a row that only touches the view boundary counts as
        // outside.
        return cellStart < end && cellEnd > start;
    }

    public void UpdateBeatSnap()
    {
        foreach(var beat in showing)
            beat.UpdateBeat();
    }
}
