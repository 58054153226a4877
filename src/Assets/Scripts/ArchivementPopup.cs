/*
 * Shows achievement unlock notices one at a time across scenes. ShowPopup copies the shown fields
 * into a queue and starts a single coroutine if none is running. That coroutine plays the
 * animation for each queued item and clears coUpdate when the queue is empty. IsShowing lets other
 * windows wait for the notices.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Lordetra.Archive;

public class ArchivementPopup : Singleton<ArchivementPopup>
{
    struct ShowBundle
    {
        public Sprite icon;
        public Sprite rankFrame;
        public string title;
        public string description;
    }

    private Queue<ShowBundle> bundles = new Queue<ShowBundle>();

    [SerializeField] private GameObject panel;
    [SerializeField] private Animation anim;
    [Header("Content")]
    [SerializeField] private Image iconImage, frameImage;
    [SerializeField] private TMP_Text titleText, descriptionText;

    public bool IsShowing { get; private set; }

    private void Start()
    {
        DontDestroyOnLoad(this.gameObject);
        panel.SetActive(false);
    }

    private Coroutine coUpdate;
    /// <summary>
    /// Fields are copied at call time, so an entry that levels up again before its turn still shows
    /// the text it had when queued.
    /// </summary>
    public void ShowPopup(ArchiveData bundle)
    {
        ShowBundle item;
        item.icon = bundle.icon;
        item.rankFrame = bundle.rankFrame;
        item.title = bundle.title;
        item.description = bundle.ClearDescription;
        bundles.Enqueue(item);
        
        if (coUpdate == null)
        {
            Debug.Log("Start Popup");
            coUpdate = StartCoroutine(IEUpdate());
        }
    }

    private IEnumerator IEUpdate()
    {
        while (bundles.Count > 0)
        {
            ShowBundle item = bundles.Dequeue();

            iconImage.sprite = item.icon;
            frameImage.sprite = item.rankFrame;
            titleText.text = item.title;
            descriptionText.text = item.description;

            anim.Play();

            IsShowing = true;
            while (anim.isPlaying)
            {
                yield return null;
            }
            // No frame passes between items, so a per-frame check of IsShowing sees true until the
            // whole queue has played.
            IsShowing = false;
        }

        coUpdate = null;
    }
}
