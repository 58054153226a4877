/*
 * Shows one stage slot in the stage flow: a member image that stays hidden behind a question mark
 * until the stage is open, a blind overlay, and a swap to the defeat sprite that Setup stores.
 * Setup must run before Defeat, because Defeat reads the sprite that Setup saved.
 */
using UnityEngine;
using UnityEngine.UI;

public class StageFlowPanel : MonoBehaviour
{
    [SerializeField]
    private Animation anim;
    [SerializeField]
    private Image memberImage;
    [SerializeField]
    private Image queastionImage;
    [SerializeField]
    private Image blind;

    private Sprite defeatSprite;

    public void Setup(Sprite normalSprite, Sprite defeatSprite, bool isOpen)
    {
        this.defeatSprite = defeatSprite;
        memberImage.sprite = normalSprite;
        memberImage.enabled = isOpen;
        queastionImage.enabled = !isOpen;
        blind.enabled = true;
    }

    public void SwitchBlind(bool isOn)
    {
        blind.enabled = isOn;
    }

    public void Defeat()
    {
        memberImage.sprite = defeatSprite;
    }

    public void OnClear()
    {
        anim.Play("StageClear");
    }

    private void OnChangeDefeat()
    {
        memberImage.sprite = defeatSprite;
    }

    public void OnStart()
    {
        anim.Play("StageStart");
    }
}
