/*
 * Shows a record's rank badge. It shows an empty image when there is no rank, and otherwise the
 * rank sprite plus an optional full-combo mark.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainRecordRank : MonoBehaviour
{
	[SerializeField]
	private Image emptyImage;

	[SerializeField]
	private Image rankImage;

	[SerializeField]
	private Image fullComboImage;

	[SerializeField]
	private Sprite[] rankSprites;

	private void Awake()
	{
		Clear();
	}

	public void SetupRank(RANK rank, bool isFullCombo)
	{
		if (rank == RANK.None || rank == RANK.Mark)
		{
			Clear();
			return;
		}
		emptyImage.enabled = false;
		rankImage.enabled = true;
		// rankSprites is indexed by the RANK enum value, so its order must follow the enum.
		rankImage.sprite = rankSprites[(int)rank];
		// Kagae always shows the full-combo mark, whatever isFullCombo is.
		fullComboImage.enabled = isFullCombo || rank == RANK.Kagae;
	}

	private void Clear()
	{
		emptyImage.enabled = true;
		rankImage.enabled = false;
		fullComboImage.enabled = false;
	}
}
