/*
 * Keeps a loading panel across scene loads: Active shows it and marks the object
 * DontDestroyOnLoad, and FadeOut lowers the canvas group's alpha from 1 to 0 over 1.5 seconds,
 * then destroys the object.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// 로딩 창 관리
/// </summary>
public class LoadingFader : Singleton<LoadingFader>
{
	[SerializeField]
	private LoadingPanel panel;
	[SerializeField]
	private CanvasGroup group;
	
	private void Start()
	{
		panel.gameObject.SetActive(false);
	}

	public void Setup()
	{
		panel.Setup();
		panel.UpdateSlider(1);
	}

	public void Active()
	{
		panel.ActiveBackground();
		panel.gameObject.SetActive(true);
		DontDestroyOnLoad(gameObject);
	}

	public void FadeOut()
	{
		StartCoroutine(IEFadeOut());
	}

	private IEnumerator IEFadeOut()
	{
		float max = 1.5f;
		float time = max;

		while (time > 0)
		{
			time = Mathf.Clamp(time - Time.deltaTime, 0, max);
			// Alpha follows the remaining time linearly, so after 0.75 seconds it is 0.5.
			group.alpha = time / max;
			yield return null;
		}

		Destroy(gameObject);
	}
}
