/*
 * Speed and score readout for the gear, plus its toggle buttons. Awake stores this object as the
 * static Instance and resets its position. Start shows the current user speed and a score of 0.
 * OnUpdateGearPosition moves the gear horizontally to the x from settings and keeps its y.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GearBase : MonoBehaviour
{
    [SerializeField]
    private TMP_Text speedText;
    [SerializeField]
    private TMP_Text scoreText;
    [SerializeField]
    private Toggle[] gearButtons;

    /// <summary>
    /// Set in Awake, so the most recently awakened GearBase is the one returned.
    /// </summary>
    public static GearBase Instance { get; private set; }

    public Toggle[] GetGearButtons()
    {
        return gearButtons;
    }

    protected void Awake()
    {
        Instance = this;
        transform.localPosition = Vector3.zero;
    }

    private void Start()
    {
        OnSpeed(BundlePackage.user.UserSpeed);
        OnScore(0);
    }

    public void OnSpeed(float speed)
    {
        // One decimal with an "x" prefix, so 1.5 shows as "x1.5".
        speedText.text = "x" + speed.ToString("F1");
    }

    public void OnScore(int score)
    {
        scoreText.text = score.ToString();
    }

    public void OnUpdateGearPosition()
    {
        RectTransform rec = GetComponent<RectTransform>();

        BundlePackage.setting.GetGearPosition(out float x);
        rec.localPosition = new Vector3(x, rec.localPosition.y, 0);
    }
}
