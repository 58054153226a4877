/*
 * Shows the picture and name of each card triggered during play, for showTime seconds each.
 * ActivateCard queues the card and starts the display coroutine only if none is running. A card
 * queued while the coroutine runs is picked up by its loop, so cards triggered together appear one
 * after another. The countdown stops while the game is paused.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 게임 중 카드가 발동되면 카드 그림과 이름을 잠깐 보여줌
/// 한꺼번에 발동되면 차례대로 보여줌
/// </summary>
public class CardActivator : MonoBehaviour
{
    [SerializeField]
    private GameObject panel;
    [SerializeField]
    private Image cardImage;
    [SerializeField]
    private TMP_Text nameText;
    [SerializeField]
    private Animation anim;

    [SerializeField]
    private float showTime = 1.2f;

    private Queue<HaveCard> activeCards = new Queue<HaveCard>();
    private Coroutine showing;

    private void Start()
    {
        panel.SetActive(false);
    }

    public void ActivateCard(HaveCard card)
    {
        activeCards.Enqueue(card);

        // Starts the coroutine only when none is running, which keeps two loops from fighting over
        // the same panel.
        if (showing == null)
            showing = StartCoroutine(IEShowCards());
    }

    private IEnumerator IEShowCards()
    {
        while (activeCards.Count > 0)
        {
            var card = activeCards.Dequeue();
            cardImage.sprite = BundlePackage.resourceBundle.GetCardSprite(card.id);
            nameText.text = card.name;

            panel.SetActive(true);
            anim.Stop();
            // Stopping first restarts the animation from the beginning for each card, even if the
            // previous card's animation is still playing.
            anim.Play();

            // 일시정지 중에는 시간이 흐르지 않음
            float time = showTime;
            while (time > 0)
            {
                if (!Generator.isPauseGame)
                    time -= Time.deltaTime;
                yield return null;
            }

            panel.SetActive(false);
        }

        // Clearing the handle lets the next ActivateCard start a new display loop.
        showing = null;
    }
}
