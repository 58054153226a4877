/*
 * Shows a randomly chosen sprite each time the object is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class EditBackground : MonoBehaviour
{
    [SerializeField] private Image backImage;
    [SerializeField] private Sprite[] sprites;

    /// <summary>
    /// Random.Range with ints excludes the maximum, so every sprite index can be picked.
    /// </summary>
    void OnEnable()
    {
        backImage.sprite = sprites[Random.Range(0, sprites.Length)];
    }
}
