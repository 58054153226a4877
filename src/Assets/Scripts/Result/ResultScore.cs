/*
 * One row on the result screen. It is hidden at Start and shown with its value by Setup, and it
 * can also show a new mark and a coloured difference line built from TextMesh Pro colour tags.
 */
using TMPro;
using UnityEngine;

public class ResultScore : MonoBehaviour
{
    [SerializeField] private GameObject panel;
    [SerializeField] private TMP_Text scoreText;
    [SerializeField] private TMP_Text increaseText;
    [SerializeField] private GameObject newText;

    private const string colorGreen = "<color=#00BFA5>";
    private const string colorRed = "<color=#E62828>";
    private const string colorGray = "<color=#C3C3C3>";

    // Start is called before the first frame update
    protected void Start()
    {
        panel.SetActive(false);
        newText.SetActive(false);
        increaseText.text = string.Empty;
    }

    public virtual void Setup(string score)
    {
        scoreText.text = score;
        panel.SetActive(true);
    }

    public virtual void ShowNew()
    {
        newText.SetActive(true);
    }

    /// <summary>
    /// Plus shows "▲" in green and Minus shows "▼" in red, and isReverse swaps those colours for
    /// values where a rise is bad. Equal is always gray with "-". For example, Plus with "12" gives
    /// "&lt;color=#00BFA5&gt;▲ 12".
    /// </summary>
    public void ShowIncrease(NUMSIGN numSign, string str, bool isReverse = false)
    {
        switch(numSign)
        {
            case NUMSIGN.Plus: increaseText.text = (isReverse ? colorRed : colorGreen) + "▲ " + str; break;
            case NUMSIGN.Minus: increaseText.text = (isReverse ? colorGreen : colorRed) + "▼ " + str; break;
            case NUMSIGN.Equal: increaseText.text = colorGray + "- " + str; break;
        }
    }
}
