/*
 * Notification singleton whose panel starts hidden. Show only sets the message and plays the
 * assigned Animation, and leaves any display to that animation.
 */
using UnityEngine;
using TMPro;

public class SystemPopup : Singleton<SystemPopup>
{
    [SerializeField] protected Animation anim;
    [SerializeField] private GameObject panel;
    [SerializeField] private TMP_Text contentText;

    protected void Start()
    {
        panel.SetActive(false);
    }

    public void Show(string content)
    {
        contentText.text = content;
        anim.Play();
    }
}
