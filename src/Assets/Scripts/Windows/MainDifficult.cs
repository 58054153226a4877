/*
 * Shows only the text object at the selected index and hides the rest; an out-of-range index hides
 * every one.
 */
using UnityEngine;

public class MainDifficult : MenuWindow {
    [SerializeField] private GameObject[] texts;

	public void OnSelectedText(int index)
	{
		for (int i = 0; i < texts.Length; i++) {
			texts[i].SetActive(i == index);
		}
	}
}
