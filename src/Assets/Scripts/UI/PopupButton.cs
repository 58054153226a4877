/*
 * Popup button that writes one label into all its attached texts and activates itself, which is
 * how Popup reveals the buttons it uses.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

[RequireComponent(typeof(Button))]
public class PopupButton : UIButton
{
    [SerializeField] private TMP_Text[] texts;

    public void SetText(string content)
    {
        foreach (var text in texts)
            text.text = content;

        gameObject.SetActive(true);
    }
}
