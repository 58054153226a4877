/*
 * Shows the latest judgement as text with a per-judgement colour gradient, restarts the animation,
 * and hides the text once 1.5 seconds of unpaused time have passed since the last judgement.
 */
using System.Collections;
using TMPro;
using UnityEngine;

public class JudgeUI : Singleton<JudgeUI>
{
    [System.Serializable]
    public struct JudgeColor
    {
        public Color upColor;
        public Color downColor;
    }

    [SerializeField]
    private TMP_Text judgeText;
    [SerializeField]
    private Animation anim;

    [SerializeField]
    private JudgeColor[] judgeColors;

    /// <summary>
    /// Indexed by the integer value of JUDGE, so it and judgeColors need an entry for every
    /// judgement passed to OnJudge.
    /// </summary>
    private string[] judgeKorea = new string[] { "레게노", "킹아", "굳", "수듄", "응 아니야"};

    private float showTime = 0;

    private void Start()
    {
        StartCoroutine(ShowTime());
    }

    private IEnumerator ShowTime()
    {
        while(true)
        {
            // The countdown is frozen while the game is paused, so the text stays visible.
            if (!Generator.isPauseGame)
            {
                showTime = Mathf.Clamp(showTime - Time.deltaTime, 0, 10);
                judgeText.enabled = showTime > 0;
            }
            yield return null;
        }
    }

    public void OnJudge(JUDGE judge)
    {
        int index = (int)judge;
        judgeText.text = judgeKorea[index];
        judgeText.enabled = true;

        anim.Play();
        JudgeColor judgeColor = judgeColors[index];
        // The first two corners of the gradient, top-left and top-right, take the two colours; the
        // bottom corners are white.
        judgeText.colorGradient = new VertexGradient(
            judgeColor.upColor,
            judgeColor.downColor,
            Color.white,
            Color.white);
        showTime = 1.5f;
    }
}
