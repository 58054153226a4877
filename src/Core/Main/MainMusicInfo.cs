/*
 * Fills the song detail panel: art, title, artist, best score, rate, bpm, maker, length, rank
 * badge, option frames, mode toggles, navigation arrows and level toggles. The PlayMusicBundle
 * overload runs each step in a fixed order, keyed on the sheet's mode. The MainMusicBundle
 * overload runs that same path and, for a MainMusicBundleAlone, then redoes the mode toggles and
 * arrows with the bundle's own mode and containment check. Option frames and high scores come from
 * shared state on BundlePackage.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class MainMusicInfo : MonoBehaviour
{
    [Header("Key Panel")]
    [SerializeField]
    private Image backImage;
    [SerializeField]
    private Image albumImage;
    [SerializeField]
    private GameObject plusFrame;
    [SerializeField]
    private GameObject equipFrame;
    [SerializeField]
    private GameObject autoModeFrame;
    [SerializeField]
    private GameObject mirrorFrame;
    [SerializeField]
    private GameObject lineRandomFrame;

    [Header("Text")]
    [SerializeField]
    private TMP_Text titleText;
    [SerializeField]
    private TMP_Text artistText;
    [SerializeField]
    private TMP_Text infoBpmText;
    [SerializeField]
    private TMP_Text infoHighScoreText;
    [SerializeField]
    private TMP_Text infoRateText;
    [SerializeField]
    private TMP_Text infoMakerText;
    [SerializeField]
    private TMP_Text timeText;

    [Header("Rank")]
    [SerializeField]
    protected Image fullComboImage;
    [SerializeField]
    protected Image rankImage;
    [SerializeField]
    private Sprite[] rankSprites;

    [Header("Arrow")]
    [SerializeField]
    protected GameObject leftArrow;
    [SerializeField]
    protected GameObject rightArrow;

    [Header("Toggle")]
    [SerializeField]
    private GameObject normalLevel;
    [SerializeField]
    private GameObject minsuLevel;
    [SerializeField]
    private GameObject randomLevel;
    [SerializeField]
    private ModeToggle[] modeToggles;
    [SerializeField]
    private Toggle[] levelToggles;
    [SerializeField]
    private Toggle[] minsuLevelToggles;

    public void SetupMusicInfo(MainMusicBundle mainBundle)
    {
        var bundle = mainBundle.Bundle;

        SetupMusicInfo(bundle);

        if (mainBundle is MainMusicBundleAlone)
        {
            SetMode(bundle.mode, bundle.isRandom, mainBundle.ContainsMode);
            // Passing 1 as the active mode count keeps the left arrow hidden, since that arrow
            // needs more than one mode.
            SetArrow(bundle.mode, bundle.isRandom, 1, mainBundle.ContainsMode);
        }
    }

    public virtual void SetupMusicInfo(PlayMusicBundle bundle)
    {
        var sheet = bundle.sheet;
        bool isRandom = bundle.isRandom;

        SetInfo(bundle.rootFileName, bundle.info, bundle.album, bundle.mode, isRandom, bundle.info.bpm, bundle.sheet.Maker, bundle.info.time);
        SetGameMode(sheet.mode);
        SetMode(sheet.mode, isRandom, bundle.IsContains);
        SetArrow(sheet.mode, isRandom, bundle.ActiveModes.Length, bundle.IsContains);
        SetLevel(sheet.mode, sheet.level, isRandom);
    }

    private void SetInfo(string rootFileName, MusicInfo info, Sprite album, MODE mode, bool isRandom, int bpm, string maker, int time)
    {
        backImage.sprite = album;

        albumImage.sprite = album;

        titleText.text = info.title;
        artistText.text = isRandom ? "누구세요?" : info.artist;

        int score = 0;
        string rate = string.Empty;

        bool isFullCombo = false;
        RANK rank = RANK.None;

        // Random bundles skip the record lookup, which leaves score 0, an empty rate and no rank,
        // and each stat text shows a placeholder instead.
        if (!isRandom)
        {
            var highScore = BundlePackage.userRecord.GetHighScore(rootFileName, mode, BundlePackage.closet.isPlusMode);

            score = highScore.noteScore.score;

            rate = highScore.noteScore.rate.ToString();
            // The rate string is cut to five characters, so 98.7654 becomes 98.76.
            if (rate.Length > 5)
                rate = rate.Substring(0, 5);

            rank = highScore.rank;
            isFullCombo = highScore.IsFullCombo();
        }

        // Above MAX_BPM the bpm is shown halved with one decimal, so a stored 301 above the limit
        // reads 150.5.
        infoBpmText.text = isRandom ? "???" : bpm <= MainMusicBundle.MAX_BPM ? bpm.ToString() : (bpm / 2f).ToString("N1");
        infoHighScoreText.text = isRandom ? "???" : score.ToString("#,##0");
        infoRateText.text = isRandom ? "???" : rate + "%";
        infoMakerText.text = isRandom ? "???" : maker;

        TimeSpan sp = TimeSpan.FromSeconds(time);
        // Shows minutes and zero-padded seconds of the length, so 125 seconds reads 2:05.
        timeText.text = isRandom ? "0:00" : string.Format("{0}:{1}", sp.Minutes, sp.Seconds.ToString("00"));

        // None and Mark get no badge, and any other rank picks from rankSprites by its numeric
        // value.
        if (rank == RANK.None || rank == RANK.Mark)
        {
            rankImage.enabled = false;
            fullComboImage.enabled = false;
        }
        else
        {
            rankImage.enabled = true;
            rankImage.sprite = rankSprites[(int)rank];
            fullComboImage.enabled = isFullCombo;
        }
    }

    private void SetGameMode(MODE mode)
    {
        plusFrame.SetActive(BundlePackage.closet.gameMode == GAMEMODE.PLUS);
        autoModeFrame.SetActive(BundlePackage.closet.gameMode == GAMEMODE.AUTO);

        equipFrame.SetActive(BundlePackage.closet.IsEquipMode(mode));
        lineRandomFrame.SetActive(BundlePackage.closet.pattern == PATTERN.RANDOM); 
        mirrorFrame.SetActive(BundlePackage.closet.pattern == PATTERN.MIRROR);
    }

    /// <summary>
    /// In the first pass each toggle gets its mode icon with the plus-mode flag, is unchecked, and
    /// is shown only if the song has that mode.
    /// </summary>
    private void SetMode(MODE mode, bool isRandom, Func<MODE, bool> IsContains)
    {
        //Setup Image
        for (int i = 0; i < modeToggles.Length; ++i)
        {
            var icon = BundlePackage.resourceBundle.GetModeSprite((MODE)i);
            modeToggles[i].ChangeSprite(icon, BundlePackage.closet.gameMode == GAMEMODE.PLUS);
            modeToggles[i].SwitchToggle(false);
            modeToggles[i].gameObject.SetActive(IsContains((MODE)i));
        }
        
        // The second pass overrides visibility: a Minsu chart shows only the Minsu toggle, any
        // other chart hides the Minsu toggle, and a random bundle hides all four.
        bool isMinsu = mode == MODE.Minsu;
        
        modeToggles[(int)MODE.Messi].gameObject.SetActive(!isRandom && !isMinsu && IsContains(MODE.Messi));
        modeToggles[(int)MODE.Angel].gameObject.SetActive(!isRandom && !isMinsu && IsContains(MODE.Angel));
        modeToggles[(int)MODE.Wakgood].gameObject.SetActive(!isRandom && !isMinsu && IsContains(MODE.Wakgood));
        modeToggles[(int)MODE.Minsu].gameObject.SetActive(!isRandom & isMinsu);

        // The current mode's toggle is checked unless the bundle is random, and modeToggles must
        // cover every MODE value used here as an index.
        modeToggles[(int)mode].SwitchToggle(!isRandom); 
    }

    private void SetArrow(MODE mode, bool isRandom, int activeModeLength, Func<MODE, bool> IsContains)
    {
        // The left arrow leads back from Minsu to another mode and the right arrow leads on to
        // Minsu. On Minsu with 3 active modes, only the left arrow shows, and story mode hides
        // both.
        bool isActiveOrigin = mode == MODE.Minsu && activeModeLength > 1;
        bool isActiveMinsu = mode < MODE.Minsu && IsContains(MODE.Minsu);

        if (!BundlePackage.user.isStoryMode)
        {
            leftArrow.SetActive(!isRandom && isActiveOrigin);
            rightArrow.SetActive(!isRandom && isActiveMinsu);
        }
        else
        {
            leftArrow.SetActive(false);
            rightArrow.SetActive(false);
        }
    }


    private void SetLevel(MODE mode, int level, bool isRandom)
    {
        // The first level toggles are turned on, so level 7 lights toggles 0 to 6.
        for (int i = 0; i < levelToggles.Length; ++i)
            levelToggles[i].isOn = i < level;

        // Minsu toggles count only levels above 15, so level 18 lights three of them and any level
        // of 15 or less lights none.
        for (int i = 0; i < minsuLevelToggles.Length; ++i)
            minsuLevelToggles[i].isOn = i < level- 15;

        normalLevel.SetActive(mode != MODE.Minsu && !isRandom);
        minsuLevel.SetActive(mode == MODE.Minsu && !isRandom);
        randomLevel.SetActive(isRandom);
    }

    public void SetupBackImage(Sprite sprite)
    {
        // Replaces the background that SetInfo set to the album art.
        backImage.sprite = sprite;
    }
}
