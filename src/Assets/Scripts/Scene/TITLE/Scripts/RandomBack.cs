/*
 * Cross-fades title background images and tip texts, each shown through a front and a back
 * element. Update drives two independent timers. Every 6 seconds the image pair shifts, with back
 * becoming front and a new sprite going to back, and the back then fades in over 2 seconds. Tips
 * do the same every 5 seconds with a 0.5-second fade. Sprites and tips come from queues refilled
 * with a shuffled round when empty, so each entry is dealt once per round.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// 이미지 및 팁 출력
/// </summary>
public class RandomBack : MonoBehaviour
{
    [Header("Sprite")]
    [SerializeField]
    private Image imageFront;
    [SerializeField]
    private Image imageBack;
    [SerializeField]
    private Sprite[] sprites;

    [Header("Tip")]
    [SerializeField]
    private TMP_Text textFront;
    [SerializeField]
    private TMP_Text textBack;
    [SerializeField]
    private string[] tips;

    #region 이미지 변환

    private Queue<Sprite> spriteQueue = new Queue<Sprite>();
    /// <summary>
    /// When the queue is empty, copies sprites into a list, applies 30 random swaps and queues the
    /// result, leaving the sprites array untouched.
    /// </summary>
    private Sprite GetSprite()
    {
        if (spriteQueue.Count <= 0)
        {
            List<Sprite> list = new List<Sprite>();
            for (int i = 0; i < sprites.Length; i++)
            {
                list.Add(sprites[i]);
            }
            for (int i = 0; i < 30; i++)
            {
                int n = Random.Range(0, sprites.Length);
                int m = Random.Range(0, sprites.Length);
                Sprite sprite = list[n];
                list[n] = list[m];
                list[m] = sprite;
            }
            spriteQueue = new Queue<Sprite>(list);
        }
        return spriteQueue.Dequeue();
    }

    /// <summary>
    /// 이미지 전환 시간
    /// </summary>
    const float CONVERT_SPRITE_TIME = 2f;

    float spriteTime;
    float spriteValue;

    #endregion
    #region 팁 변환

    Queue<string> tipQueue = new Queue<string>();

    /// <summary>
    /// Unlike GetSprite, this swaps the tips array itself, so its serialized order is lost after
    /// the first refill.
    /// </summary>
    private string GetTip()
    {
        if (tipQueue.Count <= 0)
        {
            for (int i = 0; i < 100; i++)
            {
                int n = Random.Range(0, tips.Length);
                int m = Random.Range(0, tips.Length);
                string data = tips[n];
                tips[n] = tips[m];
                tips[m] = data;
            }
            tipQueue = new Queue<string>(tips);
        }
        return tipQueue.Dequeue();
    }
    /// <summary>
    /// 팁 전환 시간
    /// </summary>
    const float CONVERT_TEXT_TIME = 0.5f;
    float textTime;
    float textValue;

    #endregion


    /// <summary>
    /// Front and back both get content at once; with the fade values at zero the front is fully
    /// shown and the back starts fading in immediately.
    /// </summary>
    void Start()
    {
        imageFront.sprite = GetSprite();
        imageBack.sprite = GetSprite();
        textFront.text = GetTip();
        textBack.text = GetTip();
        spriteValue = 0;
        textValue = 0;
    }

    void Update()
    {
        UpdateSprite();
        UpdateText();
    }

    void UpdateSprite()
    {
        if (spriteTime >= 6f)
        {
            spriteTime = 0;
            spriteValue = 0;
            // Handing the back sprite to the front while the alphas reset to 1 and 0 keeps the
            // visible picture unchanged at the swap.
            imageFront.sprite = imageBack.sprite;
            imageBack.sprite = GetSprite();
        }
        spriteTime += Time.deltaTime;
        spriteValue = Mathf.Clamp(spriteValue + Time.deltaTime, 0, CONVERT_SPRITE_TIME);
        // Linear cross-fade: one second into a transition spriteValue is 1, giving both images
        // alpha 0.5; from 2 seconds on the back stays fully shown until the next swap.
        var frontColor = new Color(1, 1, 1, (CONVERT_SPRITE_TIME - spriteValue) / CONVERT_SPRITE_TIME);
        var backColor = new Color(1, 1, 1, spriteValue / CONVERT_SPRITE_TIME);
        imageFront.color = frontColor;
        imageBack.color = backColor;
    }
    void UpdateText()
    {
        if(textTime >= 5)
        {
            textTime = 0;
            textValue = 0;
            // Same hand-over as the images, so the visible tip does not jump when the new one is
            // queued behind it.
            textFront.text = textBack.text;
            textBack.text = GetTip();
        }
        textTime += Time.deltaTime;
        textValue = Mathf.Clamp(textValue + Time.deltaTime, 0, CONVERT_TEXT_TIME);
        var frontColor = new Color(1, 1, 1, (CONVERT_TEXT_TIME - textValue) / CONVERT_TEXT_TIME);
        var backColor = new Color(1, 1, 1, textValue / CONVERT_TEXT_TIME);
        textFront.color = frontColor;
        textBack.color = backColor;
    }
}
