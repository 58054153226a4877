/*
 * Holds the player's settings, such as lane keys, sort, display, gear placement and volumes, and
 * applies them to Unity. Init reads each value from PlayerPrefs under the keys below and uses a
 * default when a key is missing. It then sets the frame rate and screen mode and calls Save, which
 * only invokes the callback given to RegisterEvent, so RegisterEvent has to come first for that
 * call to reach a handler. The volume properties turn a step value into decibels and push it to
 * exposed AudioMixer parameters. The Change methods step an enum or index by one within fixed
 * bounds and report whether anything changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;

[Serializable]
public class Setting : IBundle
{
    /// <summary>
    /// Once this is true, Init returns early unless isForce is set. Because the field is public and
    /// serialized, a loaded true value skips reading PlayerPrefs.
    /// </summary>
    public bool isSetSaveData;

    /// <summary>
    /// The horizontal offset GetGearPosition returns: -560 for the left position, 0 for the center
    /// and 560 for the right.
    /// </summary>
    public const float GEAR_POSITION_OFFSET = 560f;

    /// <summary>
    /// PlayerPrefs keys read in Init. Renaming one makes the stored value unreachable, so Init
    /// falls back to that setting's default.
    /// </summary>
    private const string KEY_REFRESH_RATE = "REFRESH_RATE";
    private const string KEY_VOLUMN_MASTER = "VOLUMN_MASTER";
    private const string KEY_VOLUMN_BGM = "VOLUMN_BGM";
    private const string KEY_VOLUMN_HIT = "VOLUMN_HIT";
    private const string KEY_VOLUMN_SE = "VOLUMN_SE";
    private const string KEY_VOLUMN_VOICE = "VOLUMN_VOICE";
    private const string KEY_VIDEO_SHOWING = "VIDEO_SHOW";
    private const string KEY_VIDEO_BRIGHT = "VIDEO_BRIGHT";
    private const string KEY_GEAR_POSITION = "GEAR_POSITION";
    private const string KEY_GEAR_BRIGHT = "GEAR_BRIGHT";
    private const string KEY_SORT_TYPE = "SORT_TYPE";
    private const string KEY_SORT_ORDER = "SORT_ORDER";
    private const string KEY_DISPLAY_MODE = "FULLSCREEN_MODE";
    private const string KEY_RESOLUTION = "RESOLUTION";

    /// <summary>
    /// One key per lane: KEY_INPUT_MAIN_4[i] holds the stored value for noteKey4[i], and
    /// KEY_INPUT_MAIN_6[i] the one for noteKey6[i].
    /// </summary>
    private static readonly string[] KEY_INPUT_MAIN_4 = { "KEY_4_0", "KEY_4_1", "KEY_4_2", "KEY_4_3" };
    private static readonly string[] KEY_INPUT_MAIN_6 = { "KEY_6_0", "KEY_6_1", "KEY_6_2", "KEY_6_3", "KEY_6_4", "KEY_6_5" };

    [Header("Key")]
    public KeyCode[] noteKey4;
    public KeyCode[] noteKey6;

    [Header("Sort")]
    public SORTER sortType;
    public bool sortOrder;

    [Header("Display")]
    public REFRESH_RATE refreshRate;    //주사율
    public int resolutionIndex;           //해상도
    public DISPLAY_MODE displayMode;    //디스플레이 모드
    public VIDEO_SHOW videoShow;   //비디오 보여줄때 최대 해상도로 할건지?
    
    [Header("Gear")]
    public int gearPosition;    // 기어 위치
    public int videoBrightness;   //비디오 밝기
    public int gearBrightness;  //기어 밝기

    [Header("Volumn")]
    public int volumnMaster;
    public int volumnBGM;
    public int volumnHit;
    public int volumnSE;
    public int volumnVoice;
    /// <summary>
    /// This is not loaded from PlayerPrefs. It is computed only by SetDirectVolumn, from the master
    /// and hit volumes.
    /// </summary>
    public float volumnDirectHit;

    private AudioMixer mixer;  //볼륨 조절기
    /// <summary>
    /// Loads the mixer from Resources path "Mixer" on first access and reuses it afterwards. If the
    /// load returns null, it is retried on the next access.
    /// </summary>
    private AudioMixer Mixer
    {
        get
        {
            if (mixer == null)
            {
                mixer = Resources.Load<AudioMixer>("Mixer");
            }
            return mixer;
        }
    }

    /// <summary>
    /// Each volume setter stores the step, converts it with LogVolumn and writes it to the named
    /// mixer parameter. Master and Hit also call SetDirectVolumn, because volumnDirectHit depends
    /// on both.
    /// </summary>
    public int VolumnMaster
    {
        get => volumnMaster;
        set
        {
            volumnMaster = value;
            var db = LogVolumn(volumnMaster);
            Mixer.SetFloat("Master", db);
            SetDirectVolumn();
        }
    }
    public int VolumnBGM
    {
        get => volumnBGM;
        set
        {
            volumnBGM = value;
            var db = LogVolumn(volumnBGM);
            Mixer.SetFloat("BGM", db);
        }
    }
    public int VolumnHit
    {
        get => volumnHit;
        set
        {
            volumnHit = value;
            var db = LogVolumn(volumnHit);
            Mixer.SetFloat("HIT", db);
            SetDirectVolumn();
        }
    }
    public int VolumnSE
    {
        get => volumnSE;
        set
        {
            volumnSE = value;
            var db = LogVolumn(volumnSE);
            Mixer.SetFloat("SE", db);
        }
    }
    public int VolumnVoice
    {
        get => volumnVoice;
        set
        {
            volumnVoice = value;
            var db = LogVolumn(volumnVoice);
            Mixer.SetFloat("Voice", db);
        }
    }

    public int VideoBrightness
    {
        get => videoBrightness;
        set
        {
            videoBrightness = value;
        }
    }

    public int GearBrightness
    {
        get => gearBrightness;
        set
        {
            gearBrightness = value;
        }
    }

    /// <summary>
    /// Muting passes -80, which LogVolumn maps to -80 dB. Unmuting reapplies the stored master
    /// step. volumnMaster itself is never changed here.
    /// </summary>
    public void SwitchMute(bool isMute)
    {
        var db = LogVolumn(isMute ? -80 : VolumnMaster);
        Mixer.SetFloat("Master", db);
    }
 

    private Action onSave;
    private Action onLoad;

    /// <summary>
    /// Replaces any earlier callbacks rather than adding to them.
    /// </summary>
    public void RegisterEvent(Action onSave, Action onLoad)
    {
        this.onSave = onSave;
        this.onLoad = onLoad;
    }


    /// <summary>
    /// Reads every setting, applies frame rate and screen mode, then calls Save. isForce reloads
    /// even after a first Init.
    /// </summary>
    public void Init(bool isForce = false)
    {
        if (isSetSaveData && !isForce)
            return;

        isSetSaveData = true;
        noteKey4 = new KeyCode[4];
        noteKey6 = new KeyCode[6];

        KeyCode[] defaultKeyCode4 = { KeyCode.D, KeyCode.F, KeyCode.J, KeyCode.K };
        // With no stored keys, the four lanes become D, F, J and K; a stored int is cast to
        // KeyCode without range checking.
        for (int i = 0; i < noteKey4.Length; i++)
        {
            if (PlayerPrefs.HasKey(KEY_INPUT_MAIN_4[i]))
                noteKey4[i] = (KeyCode)PlayerPrefs.GetInt(KEY_INPUT_MAIN_4[i], (int)defaultKeyCode4[i]);
            else
                noteKey4[i] = defaultKeyCode4[i];
        }

        KeyCode[] defaultKeyCode6 = { KeyCode.S, KeyCode.D, KeyCode.F, KeyCode.J, KeyCode.K, KeyCode.L };
        for (int i = 0; i < noteKey6.Length; i++)
        {
            if (PlayerPrefs.HasKey(KEY_INPUT_MAIN_6[i]))
                noteKey6[i] = (KeyCode)PlayerPrefs.GetInt(KEY_INPUT_MAIN_6[i], (int)defaultKeyCode6[i]);
            else
                noteKey6[i] = defaultKeyCode6[i];
        }

        if (PlayerPrefs.HasKey(KEY_SORT_TYPE))
            sortType = (SORTER)PlayerPrefs.GetInt(KEY_SORT_TYPE, (int)SORTER.DEFAULT_UP);
        else
            sortType = SORTER.DEFAULT_UP;

        // A stored 0 means true and any other value means false; a missing key gives true.
        if (PlayerPrefs.HasKey(KEY_SORT_ORDER))
            sortOrder = PlayerPrefs.GetInt(KEY_SORT_ORDER, 0) == 0;
        else
            sortOrder = true;

        if (PlayerPrefs.HasKey(KEY_REFRESH_RATE))
        {
            refreshRate = (REFRESH_RATE)PlayerPrefs.GetInt(KEY_REFRESH_RATE, (int)REFRESH_RATE.RATE144);
        }
        else
        {
            refreshRate = REFRESH_RATE.RATE144;
        }
        // The enum's integer value indexes refreshRateValue, so a stored value outside 0 to 7
        // throws here.
        Application.targetFrameRate = refreshRateValue[(int)refreshRate];


        if (PlayerPrefs.HasKey(KEY_RESOLUTION))
        {
            // Clamped to the resolutions available now, so a stored index of 9 with five
            // resolutions becomes 4.
            resolutionIndex = Mathf.Clamp(PlayerPrefs.GetInt(KEY_RESOLUTION, 0), 0, GetResolutions().Length-1);
        }
        else
        {
            resolutionIndex = 0;
        }


        if (PlayerPrefs.HasKey(KEY_DISPLAY_MODE))
        {
            displayMode = (DISPLAY_MODE)PlayerPrefs.GetInt(KEY_DISPLAY_MODE, (int)DISPLAY_MODE.FullScreen);
        }
        else
        {
            displayMode = DISPLAY_MODE.FullScreen;
        }


        if (PlayerPrefs.HasKey(KEY_VIDEO_SHOWING))
        {
            videoShow = (VIDEO_SHOW)PlayerPrefs.GetInt(KEY_VIDEO_SHOWING, (int)VIDEO_SHOW.THUMNAIL);
        }
        else
        {
            //최대로 보여줌
            videoShow =VIDEO_SHOW.VIDEO;
        }



        if (PlayerPrefs.HasKey(KEY_VIDEO_BRIGHT))
        {
            videoBrightness = PlayerPrefs.GetInt(KEY_VIDEO_BRIGHT, 10);
        }
        else
        {
            videoBrightness = 10;
        }

        if (PlayerPrefs.HasKey(KEY_GEAR_BRIGHT))
        {
            gearBrightness = PlayerPrefs.GetInt(KEY_GEAR_BRIGHT, 10);
        }
        else
        {
            gearBrightness = 10;
        }


        if (PlayerPrefs.HasKey(KEY_GEAR_POSITION))
        {
            gearPosition = PlayerPrefs.GetInt(KEY_GEAR_POSITION, 0);
        }
        else
        {
            gearPosition = 0;
        }

        // Must come after resolutionIndex and displayMode are loaded, because UpdateDisplayMode
        // reads both.
        UpdateDisplayMode();

        // The volumes are written to the fields directly, bypassing the setters. The mixer and
        // volumnDirectHit are therefore not updated until UpdateVolumn or a setter runs. The
        // defaults are 3, 8, 6, 7 and 9.
        volumnMaster = PlayerPrefs.HasKey(KEY_VOLUMN_MASTER) ? PlayerPrefs.GetInt(KEY_VOLUMN_MASTER, 3) : 3;
        volumnBGM = PlayerPrefs.HasKey(KEY_VOLUMN_BGM) ? PlayerPrefs.GetInt(KEY_VOLUMN_BGM, 8) : 8;
        volumnHit = PlayerPrefs.HasKey(KEY_VOLUMN_HIT) ? PlayerPrefs.GetInt(KEY_VOLUMN_HIT, 6) : 6;
        volumnSE = PlayerPrefs.HasKey(KEY_VOLUMN_SE) ? PlayerPrefs.GetInt(KEY_VOLUMN_SE, 7) : 7;
        volumnVoice = PlayerPrefs.HasKey(KEY_VOLUMN_VOICE) ? PlayerPrefs.GetInt(KEY_VOLUMN_VOICE, 9) : 9;


        Save();
    }

    /// <summary>
    /// KEY.Key4 selects noteKey4 and KEY.Key5 selects noteKey6; any other value returns
    /// KeyCode.None. The index is not range checked.
    /// </summary>
    public KeyCode GetKey(KEY key, int index)
    {
        KeyCode[] keys =null;
        switch (key)
        {
            case KEY.Key4:
                keys = noteKey4;
                break;
            case KEY.Key5:
                keys = noteKey6;
                break;
        }
        if (keys == null)
            return KeyCode.None;
        return keys[index];
    }

    /// <summary>
    /// A key already bound to another lane is swapped rather than duplicated. For example, with D F
    /// J K, setting lane 0 to F moves D to lane 1 and gives F D J K.
    /// </summary>
    public void SetKey(KEY key, int index, KeyCode inputKey)
    {
        KeyCode[] keys = null;

        switch (key)
        {
            case KEY.Key4:
                keys = noteKey4;
                break;
            case KEY.Key5:
                keys = noteKey6;
                break;
        }

        var currentKey = keys[index];

        for (int i = 0; i < keys.Length; i++)
        {
            if (i == index)
                continue;
            if (keys[i] == inputKey)
            {
                keys[i] = currentKey;
            }
        }
        keys[index] = inputKey;
    }
    /// <summary>
    /// Frame rates in Hz, indexed by the REFRESH_RATE integer value, so the table order must match
    /// that enum.
    /// </summary>
    private int[] refreshRateValue = new int[]
{
        60,90,120, 144,165,180,200, 240
};

    /// <summary>
    /// Steps within 0 to 7 and applies the new targetFrameRate at once. It returns false, with
    /// nothing changed, at either end.
    /// </summary>
    public bool ChangeRefreshRate(bool isLeft)
    {
        var current = refreshRate;
        var next = (REFRESH_RATE)Mathf.Clamp((int)current + (isLeft ? -1 : 1), 0, refreshRateValue.Length-1);

        if (current != next)
        {
            Application.targetFrameRate = refreshRateValue[(int)next];
            refreshRate = next;
            return true;
        }
        else
            return false;
    }

    public int GetRefreshRate()
    {
        return refreshRateValue[(int)refreshRate];
    }
    /// <summary>
    /// Distinct alone can keep several entries of the same size that differ in other fields, so the
    /// loop keeps only the first of each width and height. After Reverse, that is the one nearest
    /// the end of Screen.resolutions, and index 0 is the last entry there.
    /// </summary>
    private Resolution[] GetResolutions()
    {
        var all = Screen.resolutions.Distinct().Reverse().ToArray();
        var list = new List<Resolution>();
        foreach (var resolution in all)
        {
            bool isExist = false;
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].width == resolution.width && list[i].height == resolution.height)
                {
                    isExist = true;
                    break;
                }
            }
            if (!isExist)
                list.Add(resolution);
        }
        return list.ToArray();
    }
 
    public Resolution GetResolution()
    {
        // The list is rebuilt on every call, so resolutionIndex always refers to the current list.
        return GetResolutions()[resolutionIndex];
    }

  

    /// <summary>
    /// Applies the new size immediately, in full screen only when displayMode is FullScreen.
    /// </summary>
    public bool ChangeResolution(bool isLeft)
    {
        var resolutions = GetResolutions();
        var current = resolutionIndex;
        var next = Mathf.Clamp(current + (isLeft ? -1 : 1), 0, resolutions.Length-1);
        if (current!=next)
        {
            resolutionIndex = next;
            var resolution = resolutions[next];
            Screen.SetResolution(resolution.width, resolution.height, displayMode == DISPLAY_MODE.FullScreen);
            return true;
        }
        else
            return false;
    }

    /// <summary>
    /// Clamped to 0 and 1, so only the first two DISPLAY_MODE values can be reached by stepping.
    /// </summary>
    public bool ChangeDisplayMode(bool isLeft)
    {
        var current = displayMode;
        var next = (DISPLAY_MODE)Mathf.Clamp((int)current+ (isLeft ? -1 : 1),
            0,
            1);
        if (current != next)
        {
            displayMode = next;
            UpdateDisplayMode();        
            return true;
        }
        else
            return false;
    }
    /// <summary>
    /// Any other mode value skips the resolution call but still resets targetFrameRate from
    /// refreshRate.
    /// </summary>
    public void UpdateDisplayMode()
    {
        switch (displayMode)
        {
            case DISPLAY_MODE.FullScreen:
                {
                    var resolution= GetResolution();
                    Screen.SetResolution(resolution.width, resolution.height, true);
                }
                break;
            case DISPLAY_MODE.Window:
                {
                    var resolution= GetResolution();
                    Screen.SetResolution(resolution.width, resolution.height, false);
                }
                break;
        }

        Application.targetFrameRate = refreshRateValue[(int)refreshRate];
    }
    /// <summary>
    /// Steps videoShow within 0 to 2; returns false at either end.
    /// </summary>
    public bool ChangeVideoShowing(bool isLeft)
    {
        var current = videoShow;
        var next = Mathf.Clamp((int)current + (isLeft ? -1 : 1),
            0,
            2);
        if ((int)current != next)
        {
            videoShow = (VIDEO_SHOW)next;
            return true;
        }
        else
            return false;
    }

    /// <summary>
    /// Reads the index through GetGearPosition and clamps it to 0 to 2. A stored 5 stepped left
    /// gives 4, which is clamped to 2.
    /// </summary>
    public bool ChangeGearPosition(bool isLeft)
    {
        var current = GetGearPosition(out _);
        var next = Mathf.Clamp(current + (isLeft ? -1 : 1), 0, 2);
        if (current != next)
        {
            gearPosition = next;
            return true;
        }
        else
            return false;
    }

    /// <summary>
    /// Returns the stored index unchanged. Any value other than 0, 1 or 2 gets the left offset,
    /// -560.
    /// </summary>
    public int GetGearPosition(out float x)
    {
        var index = gearPosition;
        switch (index)
        {
            case 0:
                x = -GEAR_POSITION_OFFSET;
                break;
            case 1:
                x = 0f;
                break;
            case 2:
                x = GEAR_POSITION_OFFSET;
                break;
            default:
                x = -GEAR_POSITION_OFFSET;
                break;
        }
        return index;
    }

    /// <summary>
    /// Treats the step as tenths of full level: 10 gives 0 dB, 5 gives 20·log10(0.5), about -6 dB,
    /// and 0 or below gives -80 dB.
    /// </summary>
    private float LogVolumn(int value)
    {
        float db = 0;
        if (value <= 0)
            db = -80;
        else
            db = Mathf.Log10(value * 0.1f) * 20;
        return db;
    }

    /// <summary>
    /// Multiplies the master and hit steps as fractions and scales by 0.95: master 3 and hit 6 give
    /// 0.3 × 0.6 × 0.95 = 0.171.
    /// </summary>
    void SetDirectVolumn()
    {
        var totalVolumn = volumnMaster * 0.1f;
        var hitVolumn = VolumnHit * 0.1f;
        volumnDirectHit = totalVolumn * hitVolumn *0.95f;
    }

    /// <summary>
    /// Sends each field back through its property, so every mixer value and volumnDirectHit is
    /// reapplied after the fields were set directly, as Init does.
    /// </summary>
    public void UpdateVolumn()
    {
        VolumnMaster = volumnMaster;   //마스터 볼륨
        VolumnBGM = volumnBGM;    //BGM 볼륨
        VolumnHit = volumnHit;      //히트음 볼륨
        VolumnSE = volumnSE;      //Se 볼륨
        VolumnVoice = volumnVoice;   //오디오 볼륨
    }

    /// <summary>
    /// Does nothing if RegisterEvent has not supplied a save callback.
    /// </summary>
    public void Save()
    {
        onSave?.Invoke();
    }

    /// <summary>
    /// Does nothing if RegisterEvent has not supplied a load callback.
    /// </summary>
    public void Load()
    {
        onLoad?.Invoke();
    }
}
