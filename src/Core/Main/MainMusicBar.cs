/*
 * Displays one song entry in the music list: album art, title, artist, favourite mark and per-mode
 * best ranks from the user record. Setup fills the entry from a bundle and by default snaps it to
 * the deselected state. Selected and DeSelected animate the selection fill through one shared
 * coroutine and stop any earlier one first, so two fills never fight.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class MainMusicBar : MonoBehaviour
{
    [SerializeField]
    private Animation anim;
    [SerializeField]
    private Image selectImage;
    [SerializeField]
    private Image albumImage;
    [SerializeField]
    private Image backImage;
    [SerializeField]
    private TMP_Text titleText;
    [SerializeField]
    private TMP_Text artistText;

    [Header("Favority")]
    [SerializeField]
    private Image favorityImage;
    [SerializeField]
    private Animation favorityAnim;

    [Header("Record")]
    [SerializeField]
    private MainRecordRank[] recordRanks;

    public MainMusicBundle bundle { get; private set; }
    public RectTransform rect { get; private set; }

    private Coroutine scaler;
    private Color originBackColor;
    
    private void Awake()
    {
        selectImage.fillAmount = 0f;
        rect = GetComponent<RectTransform>();

        // Kept so Setup can restore the normal background after a random bundle tinted it white.
        originBackColor = backImage.color;
    }

    public void Setup(MainMusicBundle bundle, bool isDeselect = true)
    {
        //번들 설정
        this.bundle = bundle;

        //이미지 설정
        albumImage.sprite = bundle.album;

        //타이틀 설정
        titleText.text = bundle.title;

        //아티스트 설정
        artistText.text = bundle.artist;

        var ur = BundlePackage.userRecord;
        bool isPlusMode = BundlePackage.closet.isPlusMode;

        SwitchFavority(BundlePackage.userRecord.IsFavority(bundle.rootFileName));

        bool isRandom = bundle.isRandom;
        // recordRanks is indexed by the MODE value, so it needs an entry for each mode from Messi
        // to Minsu. Random bundles hide every rank, and modes the song lacks are hidden too.
        for(MODE i = MODE.Messi; i <= MODE.Minsu; ++i)
        {
            bool active = bundle.ContainsMode(i) && !isRandom;
            recordRanks[(int)i].gameObject.SetActive(active);

            if(active)
            {
                var highScore = ur.GetHighScore(bundle.rootFileName, i, isPlusMode);
                
                recordRanks[(int)i].SetupRank(highScore.rank, highScore.IsFullCombo());
            }
        }

        if(bundle.isRandom)
        {
            Color color = Color.white;
            color.a = originBackColor.a;

            backImage.color = color;

            favorityAnim.gameObject.SetActive(false);
        }
        else
        {
            backImage.color = originBackColor;

            favorityAnim.gameObject.SetActive(true);
        }

        if (isDeselect)
        {
            DeSelected();
            // DeSelected starts the shrink coroutine, and zeroing the fill here makes it already
            // match its target, so the bar is empty at once instead of animating.
            selectImage.fillAmount = 0f;
        }
    }

    public void SwitchFavority(bool isOn, bool isAnim = false)
    {
        // Scale is reset first so an icon left scaled by an earlier favourite animation starts
        // from its normal size.
        favorityImage.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);

        if (isAnim)
            favorityAnim.Play(isOn ? "FavorityOn" : "FavorityOff");
        else
            favorityImage.enabled = isOn;
    }

    public void Selected()
    {
        if(scaler != null)
            StopCoroutine(scaler);

        scaler = StartCoroutine(IEScaler(true));
    }

    public void DeSelected()
    {
        if (scaler != null)
            StopCoroutine(scaler);

        scaler = StartCoroutine(IEScaler(false));
    }

    //선택됐을 때 임펙트같은거
    public void Play()
    {
        anim.Play();
    }

    private IEnumerator IEScaler(bool isSelected)
    {
        float destination = isSelected ? 1 : 0;

        while(selectImage.fillAmount != destination)
        {
            // Each frame closes a Time.deltaTime * 5 fraction of the remaining gap, about 0.083 at
            // 60 fps, so a fill from 0 first reaches about 0.083 and then eases toward the target.
            selectImage.fillAmount = Mathf.Lerp(selectImage.fillAmount, destination, Time.deltaTime * 5.0f);

            yield return null;
        }
    }
}
