/*
 * Describes a card whose effect value depends on its level. There is one value per level, and
 * levels are capped at the number of values. GetCopy returns a shallow copy.
 */
using System;
using UnityEngine;

/// <summary>
/// 카드 정보 (레벨마다 효과 수치가 다름)
/// </summary>
[Serializable]
public class Card
{
    public CARD id;
    public CARD_TYPE type;
    public Sprite sprite;
    public bool isKeep;
    public string name;
    public string description;
    public int level;
    public int maxLevel;

    [SerializeField] private float weight;
    [SerializeField] private int[] values;

    public Card(CARD id, CARD_TYPE type, Sprite sprite, bool isKeep, float weight, string name, string description, params int[] values)
    {
        this.id = id;
        this.type = type;
        this.sprite = sprite;
        this.isKeep = isKeep;
        this.weight = weight;
        this.name = name;
        this.description = description;
        this.values = values;
        level = 1;
        // One value per level, so values {10, 20, 30} allow levels 1–3. A card with no values
        // still gets a max level of 1.
        maxLevel = Mathf.Max(1, values.Length);
    }

    /// <summary>
    /// 뽑기 가중치
    /// </summary>
    public float Weight => weight;

    /// <summary>
    /// 현재 레벨의 효과 수치
    /// </summary>
    public int Value => values.Length == 0 ? 0 : values[Mathf.Clamp(level - 1, 0, values.Length - 1)];

    public void LevelUp()
    {
        level = Mathf.Min(level + 1, maxLevel);
    }

    /// <summary>
    /// MemberwiseClone is shallow, so the copy shares the values array and the sprite, while level
    /// is copied and can change on its own.
    /// </summary>
    public Card GetCopy() => (Card)MemberwiseClone();
}
