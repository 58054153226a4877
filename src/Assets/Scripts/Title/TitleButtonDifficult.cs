/// <summary>
/// Difficulty button that ignores submit and keeps the selection on itself while any window is
/// showing; otherwise it behaves as its base button.
/// </summary>
public class TitleButtonDifficult : UIButtonSelected {
    public override void OnSubmit()
	{
		if (!Windows.isShowing) {
			base.OnSubmit();
		}
	}

	protected override UIButton OnArrowUp()
	{
		if (Windows.isShowing)
			return this;
		return base.OnArrowUp();
	}

	protected override UIButton OnArrowDown()
	{
		if (Windows.isShowing)
			return this;
		return base.OnArrowDown();
	}
}
