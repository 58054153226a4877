/*
 * Single menu button that holds a vertical list of panels, one per item from GetDatas, where up
 * and down move a highlight through the list instead of leaving the button. Init rebuilds the
 * panels and highlights the first one. Each move highlights the new panel, scrolls the container
 * so that panel lies inside myRect, and reports the scroll state through the two UpdateSlider
 * hooks. Left and right keep the base UIButton navigation.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public abstract class UpdownSoloButton<TPanel, TData> : UIButton where TPanel : MonoBehaviour, ISoloButtons<TData> where TData : class
{
    [SerializeField] private TPanel prefab;
    [Header("Rect")]
    [SerializeField] private RectTransform myRect;
    [SerializeField] private RectTransform panelRect;
    [SerializeField] private VerticalLayoutGroup panelGroup;

    protected TPanel[] panels;
    protected TPanel current;

    public abstract TData[] GetDatas();

    /// <summary>
    /// Existing panels are destroyed and one new panel is created per data item; the slider state
    /// is measured 0.05 s later, not at once.
    /// </summary>
    public override void Init()
    {
        foreach (var b in panelRect.GetComponentsInChildren<TPanel>())
            Destroy(b.gameObject);

        var datas = GetDatas();
        panels = new TPanel[datas.Length];

        for (int i = 0; i < datas.Length; i++)
            panels[i] = Instantiate(prefab, panelRect);

        current = panels[0];
        OnUpdatePanels();

        Invoke("UpdateSliderHandler", 0.05f);
    }

    /// <summary>
    /// GetDatas must not return more items than it did when Init created the panels.
    /// </summary>
    protected void OnUpdatePanels()
    {
        var datas = GetDatas();

        for (int i = 0; i < datas.Length; i++)
            panels[i].Setup(datas[i]);

        current.OnSwitchSelected(true);
    }

    void UpdateSliderHandler()
    {
        // Visible panels are those that SkinCustom.IsInside places within myRect. For example,
        // with 10 panels and panels 3 to 6 visible, the hooks get isUp true and isDown true (6 <
        // 9), then the current index and 10.
        var containPanels = panels.Where(b => SkinCustom.IsInside(b.Rect, myRect));
        var first = Array.IndexOf(panels, containPanels.First());
        var last = Array.IndexOf(panels, containPanels.Last());

        UpdateSlider(first > 0, last < panels.Length - 1);
        UpdateSlider(Array.IndexOf(panels, current), panels.Length);
    }

    protected override UIButton OnArrowUp()
    {
        var index = Array.IndexOf(panels, current);

        if (index > 0)
        {
            current = panels[index - 1];
            OnMovedContent();
        }
        else
        {
            current = panels[panels.Length - 1];
            OnMovedContent();
        }

        // Returning this keeps the menu's selection on this button; going up from the first panel
        // wraps to the last.
        return this;
    }

    protected override UIButton OnArrowDown()
    {
        var index = Array.IndexOf(panels, current);

        if (index < panels.Length - 1)
        {
            current = panels[index + 1];
            OnMovedContent();
        }
        else
        {
            current = panels[0];
            OnMovedContent();
        }

        return this;
    }

    protected void OnMovedContent()
    {
        for (int i = 0; i < panels.Length; i++)
            panels[i].OnSwitchSelected(false);

        current.OnSwitchSelected(true);
        UpdatePosition();
        UpdateSliderHandler();
        AudioManager.Instance.PlaySe(isSlideAudio ? AudioManager.SE.SlideMove : AudioManager.SE.InputArrow);
    }

    /// <summary>
    /// Shifts the container by whole rows, assuming every panel has the height of the current one.
    /// Example: with panels 3 to 6 visible, moving to 2 gives offset -1 and lowers the container
    /// one row; wrapping down to panel 9 gives offset 3 and raises it three rows.
    /// </summary>
    void UpdatePosition()
    {
        if (!SkinCustom.IsInside(current.Rect, myRect))
        {
            var containPanels = panels.Where(b => SkinCustom.IsInside(b.Rect, myRect));
            var first = Array.IndexOf(panels, containPanels.First());
            var last = Array.IndexOf(panels, containPanels.Last());
            var index = Array.IndexOf(panels, current);
            var offset = 0;

            if (index < first) // 위로 나갔을때
                offset = index - first;
            else // 아래로 나갔을때
                offset = index - last;

            var spacing = current.Rect.sizeDelta.y + panelGroup.spacing;
            var vec = panelRect.localPosition;
            vec.y += (spacing * offset);
            panelRect.localPosition = vec;
        }
    }

    /// <summary>
    /// Hooks for subclasses: the first gets whether panels lie above or below the visible range,
    /// the second gets the highlighted index and the panel count.
    /// </summary>
    protected virtual void UpdateSlider(bool isUp, bool isDown) { }
    protected virtual void UpdateSlider(int currentIndex, int max) { }

    void UpdateContent()
    {
        for (int i = 0; i < panels.Length; i++)
            panels[i].OnSwitchSelected(false);

        current.OnSwitchSelected(true);
    }
}
