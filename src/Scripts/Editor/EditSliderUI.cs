/*
 * Links the editor's song position to a 0 to 1 slider. Update mirrors playback into it, and a
 * change by the user seeks the song and refreshes the editor.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 노래 위치 슬라이더 (0 ~ 1)
/// </summary>
public class EditSliderUI : Singleton<EditSliderUI>
{
    [SerializeField] private Slider slider;

    private bool isUpdating;

    private void Awake()
    {
        base.Awake();

        slider.onValueChanged.AddListener(OnChangeSlider);
    }

    // 현재 재생 위치를 슬라이더에 반영
    private void Update()
    {
        var music = Music.Instance;
        if (!music.isSetMusic) return;

        // isUpdating marks this write, so OnChangeSlider ignores it and does not seek to the same
        // spot.
        isUpdating = true;
        slider.value = (float)(music.audio.time / music.maxTime);
        isUpdating = false;
    }

    private void OnChangeSlider(float value)
    {
        if (isUpdating) return;

        Music.Instance.OnChangeMusicSlide(value);
        EditGenerator.Instance.OnChangeMusicSlide();
    }

    /// <summary>
    /// 마우스 휠 : 비트 스냅 한 칸만큼 노래 위치 이동
    /// </summary>
    public void ScrollSlider(bool isUp)
    {
        var music = Music.Instance;
        if (!music.isSetMusic) return;

        // One beat snap as a slider fraction, e.g. beatPerSec 0.5, BeatSnap 4 and maxTime 100 give
        // 0.00125. Setting the value goes through OnChangeSlider, so the song seeks.
        var step = (float)(music.beatPerSec / BundlePackage.user.BeatSnap / music.maxTime);
        slider.value = Mathf.Clamp01(slider.value + (isUp ? step : -step));
    }
}
