/*
 * Option row bound to one of seven settings, chosen by type. It reads and writes that setting
 * through matching switch cases and mirrors the value on a row of toggles. The arrows step the
 * value by one within 0–10 and play a preview sound. The HIT type uses the DirectWav sample, other
 * types use the local audio source when one is assigned, and otherwise the slide sound plays. Each
 * step then fires onChangeVolumn.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class OptionVolumn : UIButton
{
    public enum VOLUMN
    {
        Master,
        BGM,
        HIT,
        SE,
        Voice,
        VideoBrightness,
        GearBrightness,
    }

    [Header("Volumn")]
    [SerializeField]
    private VOLUMN type;
    [SerializeField]
    private Toggle[] volumnToggles;

    [Header("Audio")]
    [SerializeField]
    private AudioSource audioSource;
    
    [Header("Event")]
    [SerializeField]
    private UnityEvent onChangeVolumn;

    public override void Init()
    {
        // Reading and then writing the same value back refreshes the toggles so they match the
        // stored setting.
        SetVolumn(GetVolumn());
    }
    
    private void SetVolumn(int value)
    {
        switch (type)
        {
            case VOLUMN.Master: 
                BundlePackage.setting.VolumnMaster = value; break;
            case VOLUMN.BGM:
                BundlePackage.setting.VolumnBGM = value; break;
            case VOLUMN.HIT: 
                BundlePackage.setting.VolumnHit = value; break;
            case VOLUMN.SE: 
                BundlePackage.setting.VolumnSE = value; break;
            case VOLUMN.Voice: 
                BundlePackage.setting.VolumnVoice = value; break;
            case VOLUMN.VideoBrightness: 
                BundlePackage.setting.VideoBrightness = value; break;
            case VOLUMN.GearBrightness: 
                BundlePackage.setting.GearBrightness = value; break;
        }

        // The first value toggles are on. For example, 4 with ten toggles turns on indices 0–3 and
        // turns off 4–9.
        for(int i = 0; i < volumnToggles.Length; i++)
            volumnToggles[i].isOn = i < value;
    }

    private int GetVolumn()
    {
        switch (type)
        {
            case VOLUMN.Master: 
                return BundlePackage.setting.VolumnMaster;
            case VOLUMN.BGM: 
                return BundlePackage.setting.VolumnBGM;
            case VOLUMN.HIT: 
                return BundlePackage.setting.VolumnHit;
            case VOLUMN.SE: 
                return BundlePackage.setting.VolumnSE;
            case VOLUMN.Voice: 
                return BundlePackage.setting.VolumnVoice;
            case VOLUMN.VideoBrightness: 
                return BundlePackage.setting.VideoBrightness;
            case VOLUMN.GearBrightness: 
                return BundlePackage.setting.GearBrightness;
        }
        // Reached only for a type outside the seven cases above.
        return 10;
    }

    protected override UIButton OnArrowLeft()
    {
        int value = GetVolumn();
        // At 0 nothing happens: there is no sound and no event. The clamp keeps the result within
        // 0–10.
        if (0 < value)
        {
            value = Mathf.Clamp(value - 1, 0, 10);
            SetVolumn(value);
            // The preview sound depends on the setting type, so the HIT level can be heard on the
            // hit sample itself.
            if(type == VOLUMN.HIT) DirectWav.Instance.Play();
            else if (audioSource != null) audioSource.Play();
            else AudioManager.Instance.PlaySe(AudioManager.SE.SlideMove);
            onChangeVolumn?.Invoke();
        }
        return this;
    }

    protected override UIButton OnArrowRight()
    {
        int value = GetVolumn();
        // At 10 the press is ignored, which mirrors the lower bound on the left arrow.
        if(value < 10)
        {
            value = Mathf.Clamp(value + 1, 0, 10);
            SetVolumn(value);
            if(type == VOLUMN.HIT) DirectWav.Instance.Play();
            else if (audioSource != null) audioSource.Play();
            else AudioManager.Instance.PlaySe(AudioManager.SE.SlideMove);
            onChangeVolumn?.Invoke();
        }
        return this;
    }
}
