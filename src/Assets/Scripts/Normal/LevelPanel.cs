/*
 * Shows a chart level as a number with one of two icons, the normal icon for levels up to 15 and
 * the minsu icon above that.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// 채보 레벨 표시 (15 초과는 민수 레벨)
/// </summary>
public class LevelPanel : MonoBehaviour
{
    private const int MAX_NORMAL_LEVEL = 15;

    [SerializeField] private Image normalLevelIcon = null;
    [SerializeField] private Image minsuLevelIcon = null;
    [SerializeField] private TMP_Text levelText = null;

    public void Setup(int level)
    {
        // Level 15 still uses the normal icon, and 16 switches to the minsu icon.
        bool isMinsu = level > MAX_NORMAL_LEVEL;
        normalLevelIcon.gameObject.SetActive(!isMinsu);
        minsuLevelIcon.gameObject.SetActive(isMinsu);

        levelText.text = level.ToString();
    }
}
