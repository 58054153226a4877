/*
 * One lane of the gear. It holds the queue of pending notes that Judgement fills and reads, the
 * key bound to this lane's index in the four-key settings, and a hit particle placed at hitPivot.
 * Press mirrors the key state on the line image and on an optional toggle.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class JudgeLine : MonoBehaviour
{
	[SerializeField]
	private int index;
	[SerializeField]
	private RectTransform lineRect;
	[SerializeField]
	private Image lineImage;
	[SerializeField]
	private RectTransform hitPivot;
	[SerializeField]
	private ParticleSystem hitEffect;

	public KeyCode mainKey { get; private set; }

	/// <summary>
	/// Created in Start, so Judgement.SetupNote can only fill it after this object has started.
	/// </summary>
	public Queue<Note> noteList { get; private set; }

	private ParticleSystem effect;

	private Toggle button;

	private void Awake()
	{
		lineImage.enabled = false;
	}

	private void Start()
	{
		noteList = new Queue<Note>();

		// The effect is created without a parent, which is why OnDestroy destroys it separately.
		effect = Instantiate(hitEffect);
		// The pivot's screen position is converted to a world point, with z set to 0.
		Vector3 pivotPos = Camera.main.ScreenToWorldPoint(hitPivot.position);
		pivotPos.z = 0;
		effect.transform.position = pivotPos;

		gameObject.SetActive(true);

		mainKey = BundlePackage.setting.GetKey(KEY.Key4, index);
	}

	private void OnDestroy()
	{
		if (effect != null)
		{
			Destroy(effect.gameObject);
		}
	}

	public void SetButton(Toggle button)
	{
		this.button = button;
		this.button.isOn = false;
	}

	public void Press(bool isOn)
	{
		lineImage.enabled = isOn;
		if (button != null)
		{
			button.isOn = isOn;
		}
	}

	public void HitEffect()
	{
		effect.Play();
	}
}
