/*
 * Keeps one pre-built gear basement and base per skin and shows only the one for the previewed
 * skin. SetupGear builds them once and then previews the equipped skin. OnUpdatePreview switches
 * the visible pair, presses two judge lines and redraws the preview notes. The remaining methods
 * refresh the character, the judge bar, the position or the brightness on the stored instances.
 */
using UnityEngine;

public class GearPreview : MonoBehaviour
{
    [SerializeField] private RectTransform pivotBasement = null;
    [SerializeField] private RectTransform pivotBase = null;
    [SerializeField] private LongNote[] previewNotes = null;

    [Header("bool")]
    [SerializeField] private bool isShowingGear = false;

    /// <summary>
    /// The concrete skin on display. It is never RANDOM, because OnUpdatePreview resolves RANDOM
    /// before storing it.
    /// </summary>
    public SKIN_ID currentSkinID { get; private set; }

    /// <summary>
    /// Indexed by the numeric SKIN_ID value and sized to SKIN_ID.MAX.
    /// </summary>
    private GearBack[] basements;
    private GameObject[] bases;

    public void SetupGear()
    {
        // The first call replaces the placeholder child under each pivot with one instance per
        // skin. Later calls go straight to the preview refresh.
        if (basements == null)
        {
            Destroy(pivotBasement.GetChild(0).gameObject);
            Destroy(pivotBase.GetChild(0).gameObject);

            basements = new GearBack[(int)SKIN_ID.MAX];
            bases = new GameObject[(int)SKIN_ID.MAX];
            for (var skinId = SKIN_ID.DEFAULT; skinId < SKIN_ID.MAX; skinId++)
            {
                var prefab = BundlePackage.resourceBundle.GetGearBundle(skinId);
                basements[(int)skinId] = Instantiate(prefab.gearBasement, pivotBasement);
                bases[(int)skinId] = Instantiate(prefab.gearBase, pivotBase).gameObject;
            }
        }

        OnUpdatePreview(BundlePackage.closet.skinID);
    }

    public void OnUpdatePreview(SKIN_ID skinID)
    {
        // RANDOM is shown as a random skin the user owns, so each call with RANDOM can show a
        // different skin.
        if (skinID == SKIN_ID.RANDOM)
            skinID = BundlePackage.closet.GetRandomHaveSkin();

        currentSkinID = skinID;

        // Hides every skin's pair before showing the chosen one, so exactly one pair remains
        // active.
        for (var id = SKIN_ID.DEFAULT; id < SKIN_ID.MAX; id++)
        {
            basements[(int)id].gameObject.SetActive(false);
            bases[(int)id].SetActive(false);
        }

        var basement = basements[(int)skinID];
        var gearBase = bases[(int)skinID].GetComponent<GearBase>();

        basement.gameObject.SetActive(true);
        gearBase.gameObject.SetActive(true);

        basement.Setup(isShowingGear);
        OnUpdateCircleNote();

        // 스킨 선택에 따른 판정선 press 효과 구현
        var judges = basements[(int)currentSkinID].GetJudgeLines();
        judges[2].Press(true);
        judges[3].Press(true);

        for (var i = 0; i < previewNotes.Length; i++)
            previewNotes[i].SetNote(skinID, i);
    }

    public void OnUpdateCircleNote()
    {
        for (var i = 0; i < previewNotes.Length; i++)
            previewNotes[i].SetNote(currentSkinID, i);

        // Refreshes the judge bar on the basement of the skin on display.
        basements[(int)currentSkinID].GetComponent<GearBack>().OnUpdateJudgeBar(currentSkinID);
    }

    public void OnUpdateCharacterShowCloset()
    {
        // Acts on whichever basement is currently active, which is the one OnUpdatePreview last
        // showed.
        basements.Finder(basement => basement.gameObject.activeSelf).OnUpdateCharacter();
    }

    public void OnUpdateCharacterShowOption(SKIN_ID skin)
    {
        // RANDOM maps to Closet.randomSkinID so a real basement is refreshed.
        var _skin = skin == SKIN_ID.RANDOM ? Closet.randomSkinID : skin;
        basements[(int)_skin].OnUpdateCharacter();
    }

    public void OnUpdatePreviewPosition()
    {
        var rect = GetComponent<RectTransform>();
        BundlePackage.setting.GetGearPosition(out var pos);
        // Takes x from the gear-position setting, keeps the current y and sets z to 0.
        rect.localPosition = new Vector3(pos, rect.localPosition.y, 0);

        basements[(int)currentSkinID].OnUpdateCharacter();
    }

    public void OnUpdateGearBrightness()
    {
        // Uses the equipped skin from the closet, not currentSkinID.
        basements[(int)BundlePackage.closet.skinID].OnUpdateGearBrightness();
    }
}
