/*
 * Gear-level result effects. Start writes the title with the sheet mode, sizes the blind to fit it
 * and hides the full-combo and new-record effects. OnFullCombo shows the label, shakes the gear
 * and plays the skin's full-combo voice and sound. OnGameOver fades the canvas group and the BGM
 * volume together over 2.5 s, then stops the music.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class GearEffecter : Singleton<GearEffecter>
{
    [SerializeField]
    private TMP_Text musicNameText;
    [SerializeField]
    private TMP_Text fullComboText;
    [SerializeField]
    private RectTransform musicNameBlind;
    [SerializeField]
    private Animation shakeAnim;
    [SerializeField]
    private Animation fullComboAnim;
    [SerializeField]
    private Animation newRecordAnim;
    [SerializeField]
    private AudioClip fullComboClip;

    [Header("Game Over")]
    [SerializeField]
    private AudioSource bgm;
    [SerializeField]
    private CanvasGroup group;

    private void Start()
    {
        var music = BundlePackage.user.selectedBundle;
        // PLUS mode appends "+" to the mode shown in the title.
        var mode = music.sheet.mode + (BundlePackage.closet.gameMode == GAMEMODE.PLUS ? "+" : string.Empty);

        musicNameText.text = $"{music.info.title} ({mode})";
        // preferredWidth is read after the text is set, so the blind is 30 wider than the new
        // title.
        musicNameBlind.sizeDelta = new Vector2(musicNameText.preferredWidth + 30, musicNameBlind.sizeDelta.y);

        fullComboAnim.gameObject.SetActive(false);
        newRecordAnim.gameObject.SetActive(false);
    }

    public void OnFullCombo(bool isPerfect)
    {
        fullComboAnim.gameObject.SetActive(true);
        fullComboText.text = isPerfect ? "PERFECT\nPLAY" : "FULL\nCOMBO";
        shakeAnim.Play();
        fullComboAnim.Play();

        var id = BundlePackage.closet.skinID;
        // RANDOM is resolved to a concrete skin before the voice lookup.
        if (id == SKIN_ID.RANDOM) id = Closet.randomSkinID;
        var audio = BundlePackage.resourceBundle.GetGearBundle(id).audio;
        AudioManager.Instance.PlayVoice(audio.fullCombo);

        AudioManager.Instance.PlaySe(fullComboClip, 0.7f);
    }

    public void OnNewScore()
    {
        newRecordAnim.gameObject.SetActive(true);
    }

    public void OnGameOver()
    {
        StartCoroutine(IEGameOver());
    }

    public void GearShake()
    {
        shakeAnim.Play();
    }

    private IEnumerator IEGameOver()
    {
        float maxTime = 2.5f;
        float time = maxTime;
        while (true)
        {
            // Alpha and volume share one value. After 1.25 s both are 0.5.
            time = Mathf.Clamp(time - Time.deltaTime, 0, maxTime);
            float value = time / maxTime;
            group.alpha = value;
            bgm.volume = value;
            if (time <= 0) break;
            yield return null;
        }
        // The music is stopped only after the fade reaches 0.
        Music.Instance.OnStopMusic();
    }
}
