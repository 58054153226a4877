/*
 * A title-screen developer button that reports its name text when selected. On its third
 * OnSelectDeveloper call it swaps its image to changeSprite and plays voiceFx. A static counter
 * shared by all instances counts these swaps and checks ARCHIVEMENT.Hentai once it reaches two;
 * OnEnable restores the sprite and resets both counters.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class Developer : UIButton
{
    public event Action<string> onSelected;

    [SerializeField]
    private Image oneImage;
    [SerializeField]
    private Sprite changeSprite;
    [SerializeField]
    private TMP_Text nameText;
    [SerializeField]
    private AudioSource voiceFx;

    private int count = 0;
    private Sprite beforeSprite;
    private static int showHentaiCount = 0;

    protected void OnEnable()
    {
        if(beforeSprite != null)
		{
            oneImage.sprite = beforeSprite;
        }
        showHentaiCount = 0;
        count = 0;
    }

    public override void OnSelect()
    {
        base.OnSelect();
        onSelected?.Invoke(nameText.text);
    }

    public void OnSelectDeveloper()
	{
        count++;
        // Only the exact third call swaps, so later calls do nothing.
        if(count == 3 && changeSprite != null)
		{
            beforeSprite = oneImage.sprite;
            oneImage.sprite = changeSprite;
            voiceFx.Play();

            showHentaiCount++;
            Debug.Log(showHentaiCount);
            if(showHentaiCount >= 2)
			{
                BundlePackage.archivement.OnCheck(ARCHIVEMENT.Hentai, true);
			}
        }
    }
}
