/*
 * Shows the story save's HP as a fill bar and an "hp/maxHp" label, reading storyBundle once on
 * Start and again each time UpdateLifeState is called.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class StoryLifePanel : MonoBehaviour
{
    [SerializeField]
    private StoryBundle storyBundle = null;

    [SerializeField]
    private Image hpImage = null;
    [SerializeField]
    private TMP_Text hpText = null;

    private void Start()
    {
        UpdateLifeState();
    }

    public void UpdateLifeState()
    {
        var save = storyBundle.value;
        // The cast to float keeps the fill fractional: hp 3 and maxHp 4 give 0.75 rather than the
        // integer result 0.
        hpImage.fillAmount = (float)save.hp / save.maxHp;
        hpText.text = $"{save.hp}/{save.maxHp}";
    }
}
