/*
 * Handles the arrow keys for one end of the random level range stored in
 * BundlePackage.closet.RandomLevel. The serialized type decides whether left and right move the
 * min or the max. Each accepted step redraws MainRandomLevel's toggles and plays a slide sound. A
 * step that would narrow the range too far plays a locked sound and shows a popup instead.
 */
using UnityEngine;

public class MainRandomButton : UIButton
{
	private enum TYPE
	{
		Min,
		Max
	}

	[Header("Type")]
	[SerializeField]
	private TYPE type;

	protected override UIButton OnArrowLeft()
	{
        int min = BundlePackage.closet.RandomLevel.min;
        int max = BundlePackage.closet.RandomLevel.max;
		if (type == TYPE.Min)
		{
			// Left on the min end lowers it only while it is above 1, so level 1 is the floor.
			if (min > 1)
			{
                BundlePackage.closet.RandomLevel.min--;
				MainRandomLevel.Instance.UpdateRandomLevel();
				AudioManager.Instance.PlaySe(AudioManager.SE.SlideMove);
			}
		}
		else if (Mathf.Abs(min - max) < 4)
		{
			// The width check runs before the decrement. With min 5 and max 9 the gap is 4, so max
			// may drop to 8. With min 5 and max 8 the gap is 3, so the move is refused. The range
			// therefore always covers at least 4 levels.
			AudioManager.Instance.PlaySe(AudioManager.SE.Locked);
			Singleton<SystemPopup>.Instance.Show("레벨 구간은 3이하로 줄어들 수 없습니다.");
		}
		else
		{
            BundlePackage.closet.RandomLevel.max--;
			MainRandomLevel.Instance.UpdateRandomLevel();
			AudioManager.Instance.PlaySe(AudioManager.SE.SlideMove);
		}
		return this;
	}

	protected override UIButton OnArrowRight()
	{
        int min = BundlePackage.closet.RandomLevel.min;
        int max = BundlePackage.closet.RandomLevel.max;
		if (type == TYPE.Min)
		{
			// This is the same width rule as shrinking max from the left, applied to raising min.
			if (Mathf.Abs(min - max) < 4)
			{
				AudioManager.Instance.PlaySe(AudioManager.SE.Locked);
				Singleton<SystemPopup>.Instance.Show("레벨 구간은 3이하로 줄어들 수 없습니다.");
			}
			else
			{
                BundlePackage.closet.RandomLevel.min++;
				MainRandomLevel.Instance.UpdateRandomLevel();
				AudioManager.Instance.PlaySe(AudioManager.SE.SlideMove);
			}
		}
		else if (max < 25)
		{
            // Max only grows while it is below 25, so 25 is the ceiling.
            BundlePackage.closet.RandomLevel.max++;
			MainRandomLevel.Instance.UpdateRandomLevel();
			AudioManager.Instance.PlaySe(AudioManager.SE.SlideMove);
		}
		return this;
	}
}
