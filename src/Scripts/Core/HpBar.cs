/*
 * Fills an HP image by the ratio of hp to maxHp and colours it by thresholds: up to 0.3 is danger,
 * up to 0.7 is warning, and above that is safe.
 */
using UnityEngine;
using UnityEngine.UI;

public class HpBar : MonoBehaviour
{
	[SerializeField]
	private Image hpImage;
	[SerializeField]
	private Color safeColor;
	[SerializeField]
	private Color warningColor;
	[SerializeField]
	private Color dangerColor;

	public void UpdateHp(float hp, float maxHp)
	{
		float amount = hp / maxHp;
		hpImage.fillAmount = amount;

		// The bounds are inclusive, so exactly 0.3 shows the danger colour and 0.5 shows the
		// warning colour.
		if (amount <= 0.3f)
		{
			hpImage.color = dangerColor;
		}
		else if (amount <= 0.7f)
		{
			hpImage.color = warningColor;
		}
		else
		{
			hpImage.color = safeColor;
		}
	}
}
