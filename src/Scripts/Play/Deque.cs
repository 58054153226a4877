/*
 * Keeps items in a LinkedList, so adding or taking an item at either end costs constant time and
 * enumeration runs front to back. Peek and Pop read First or Last without a check, so callers must
 * see Count above zero first.
 */
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 앞뒤로 넣고 뺄 수 있는 큐 (박자선 관리)
/// </summary>
public class Deque<T> : IEnumerable<T>
{
    private readonly LinkedList<T> list = new LinkedList<T>();

    public int Count => list.Count;

    public void AddFront(T item) => list.AddFirst(item);
    public void AddBack(T item) => list.AddLast(item);

    public T PeekFront() => list.First.Value;
    public T PeekBack() => list.Last.Value;

    public T PopFront()
    {
        var item = list.First.Value;
        list.RemoveFirst();
        return item;
    }

    public T PopBack()
    {
        var item = list.Last.Value;
        list.RemoveLast();
        return item;
    }

    public void Clear() => list.Clear();

    public IEnumerator<T> GetEnumerator() => list.GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => list.GetEnumerator();
}
