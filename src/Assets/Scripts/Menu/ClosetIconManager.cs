/*
 * Shows a sideways scrolling strip of closet icons for either hit sounds or skins, with a RANDOM
 * entry first and every other ID after it, and lets the arrow keys move a highlight along the
 * strip. Init builds the strip once, then on each call refreshes the lock states, the highlighted
 * icon and the equipped mark from the saved closet. Moving the highlight previews the item: it
 * plays the hit sound or updates the gear preview. Submitting equips the item if the user owns it.
 * UpdatePosition shifts the strip so the highlighted icon stays inside the visible rect, and
 * UpdateArrow shows the side arrows only when more icons lie off screen.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ClosetIconManager : UIButton
{
    [Header("Content")]
    [SerializeField] private ICON_TYPE type;
    [SerializeField] private GameObject cursorPanel = null;
    [SerializeField] private Image leftArrow = null;
    [SerializeField] private Image rightArrow = null;
    [SerializeField] private TMP_Text iconName = null;

    [Header("IconPrefab")]
    [SerializeField] private IconItemCloset itemPrefab = null;
    [SerializeField] private GearPreview preview = null;

    [Header("Rect")]
    [SerializeField] private RectTransform myRect = null;
    [SerializeField] private RectTransform iconRect = null;
    [SerializeField] private HorizontalLayoutGroup iconGroup = null;

    /// <summary>
    /// The highlighted icon. The arrow keys replace it, and OnSubmit and UpdateEquip act on it.
    /// </summary>
    private IconItemCloset current = null;
    /// <summary>
    /// One icon per entry in the ID list, in the same order, so index 0 is always RANDOM.
    /// </summary>
    private IconItemCloset[] buttons;

    /// <summary>
    /// Set on the first Init so that later calls reuse the existing icons instead of rebuilding
    /// them.
    /// </summary>
    private bool isInit = false;
    /// <summary>
    /// Earliest Time.time at which OnSubmit may replay the hit sound. It throttles repeated submits
    /// and also mutes a submit made right after moving.
    /// </summary>
    private float nextHitTime = 0f;

    /// <summary>
    /// Safe to call again. Only the first call creates icons, and every call rebinds lock state,
    /// the highlight and the equipped mark from BundlePackage.
    /// </summary>
    public override void Init()
    {
        #region IconSetup
        HIT_ID[] GetSeHits()
        {
            var se = (HIT_ID[])System.Enum.GetValues(typeof(HIT_ID));
            var hits = se.Where(id => id != HIT_ID.MAX && id != HIT_ID.RANDOM).ToList();
            hits.Insert(0, HIT_ID.RANDOM);

            return hits.ToArray();
        }

        SKIN_ID[] GetSkins()
        {
            var allSkins = (SKIN_ID[])System.Enum.GetValues(typeof(SKIN_ID));
            var skins = allSkins.Where(id => id != SKIN_ID.MAX && id != SKIN_ID.RANDOM).ToList();
            skins.Insert(0, SKIN_ID.RANDOM);

            return skins.ToArray();
        }

        // Empty defaults, so a type other than HIT or SKIN leaves both arrays empty.
        var iconIds = new string[0];
        var unlockList = new bool[0];
        var currentIndex = 0;

        switch (type)
        {
            case ICON_TYPE.HIT:
                iconIds = GetSeHits().Select(id => id.ToString()).ToArray();
                unlockList = iconIds.Select(id => BundlePackage.user.IsHaveItem((HIT_ID)System.Enum.Parse(typeof(HIT_ID), id))).ToArray();
                // The +1 skips the RANDOM entry inserted at index 0. For example, a saved hitID
                // with numeric value 2 selects buttons[3].
                currentIndex = (int)BundlePackage.closet.hitID + 1;
                break;
            case ICON_TYPE.SKIN:
                iconIds = GetSkins().Select(id => id.ToString()).ToArray();
                unlockList = iconIds.Select(id => BundlePackage.user.IsHaveItem((SKIN_ID)System.Enum.Parse(typeof(SKIN_ID), id))).ToArray();
                currentIndex = (int)BundlePackage.closet.skinID + 1;
                break;
        }

        if (!isInit)
        {
            isInit = true;
            // Clears any icons already placed under iconRect in the scene before the real ones are
            // created.
            foreach (var icon in iconRect.GetComponentsInChildren<IconItemCloset>())
                Destroy(icon.gameObject);

            // The icons are created in iconIds order, which keeps buttons[i], iconIds[i] and
            // unlockList[i] aligned.
            buttons = iconIds.Select(id => Instantiate(itemPrefab, iconRect)).ToArray();

            var index = 0;
            foreach (var iconId in iconIds)
            {
                var target = buttons[index];
                target.name = $"{type}_{iconId}";
                target.Setup(type, iconId);

                index++;
            }
        }

        // Relies on unlockList having the same length and order as buttons, which holds because
        // both come from the same ID list.
        for (int i = 0; i < buttons.Length; i++)
            buttons[i].Unlock(unlockList[i]);

        current = buttons[currentIndex];

        UpdateEquip();
        UpdateArrow();

        // Deferred by 0.1 s so the HorizontalLayoutGroup has placed the new icons before
        // UpdatePosition reads their positions.
        Invoke("UpdatePosition", 0.1f);
        #endregion
    }

    public override void OnSelect()
    {        
        // Records this strip as the globally selected button before showing the cursor and
        // highlight.
        UIButton.selectedButton = this;
        cursorPanel.SetActive(true);

        current.SwitchSelected(true);
        UpdatePosition();
        UpdateArrow();
    }

    public override void OnDeselect()
    {
        cursorPanel.SetActive(false);
        // Clears the highlight on every icon, not just the current one, so no stale highlight
        // remains.
        for (int i = 0; i < buttons.Length; i++)
            buttons[i].SwitchSelected(false);

        leftArrow.enabled = false;
        rightArrow.enabled = false;
    }

    /// <summary>
    /// Acts on the highlighted icon. For hits, equipping and playing the sound are separate: a hit
    /// the user does not own is still played as a preview. For skins, playback depends on ownership
    /// and on whether EquipItem succeeds.
    /// </summary>
    public override void OnSubmit()
    {
        switch(type)
        {
            case ICON_TYPE.HIT:
                var hitID = (HIT_ID)System.Enum.Parse(typeof(HIT_ID), current.ID);

                if(BundlePackage.user.IsHaveItem(hitID))
                {
                    BundlePackage.closet.EquipItem(hitID);
                    UpdateEquip();
                }

                // Plays at most once every 0.15 s. For example, with a submit at t=1.00 the next
                // sound can play from t=1.15.
                if(Time.time >= nextHitTime)
                {
                    nextHitTime = Time.time + 0.15f;

                    // RANDOM has no sound of its own, so a random hit the user owns is loaded into
                    // the player first.
                    if (hitID == HIT_ID.RANDOM)
                    {
                        var randomHit = BundlePackage.closet.GetRandomHaveHit();
                        Singleton<DirectWav>.Instance.ChangeSE(randomHit);
                    }

                    Singleton<DirectWav>.Instance.Play();
                }               
                break;

            case ICON_TYPE.SKIN:
                var skinID = (SKIN_ID)System.Enum.Parse(typeof(SKIN_ID), current.ID);
                if (BundlePackage.user.IsHaveItem(skinID))
                {
                    // EquipItem returns false when it refuses the skin, in which case a block
                    // sound plays instead of the equip voice.
                    if (BundlePackage.closet.EquipItem(skinID))
                    {
                        // RANDOM is resolved to Closet.randomSkinID so the equip voice comes from
                        // a real skin's gear bundle.
                        var targetSkinID = skinID == SKIN_ID.RANDOM ? Closet.randomSkinID : skinID;
                        AudioManager.Instance.PlayVoice(BundlePackage.resourceBundle.GetGearBundle(targetSkinID).audio.equip);
                        UpdateEquip();
                    }
                    else
                    {
                        AudioManager.Instance.PlaySe(AudioManager.SE.Block);
                    }
                }
                else
                {
                    AudioManager.Instance.PlaySe(AudioManager.SE.Locked);
                }
                break;
        }
    }

    protected override UIButton OnArrowLeft()
    {
        // Uses the icon's sibling index as its position in buttons, so this relies on the child
        // order under iconRect matching the array order. At either end the index falls out of
        // range and the highlight stays put.
        var index = current.transform.GetSiblingIndex() - 1;
        if(0 <= index && index < buttons.Length)
        {
            current = buttons[index];
            OnMovedContent();
        }

        // Returns this in every case, so focus stays on this strip rather than passing to another
        // button.
        return this;
    }

    protected override UIButton OnArrowRight()
    {
        var index = current.transform.GetSiblingIndex() + 1;
        if (0 <= index && index < buttons.Length)
        {
            current = buttons[index];
            OnMovedContent();
        }

        return this;
    }

    /// <summary>
    /// Shared by both arrow handlers. It moves the highlight, scrolls the strip, updates the arrows
    /// and then previews the new item.
    /// </summary>
    private void OnMovedContent()
    {
        for (int i = 0; i < buttons.Length; i++)
            buttons[i].SwitchSelected(false);

        current.SwitchSelected(true);
        UpdatePosition();
        UpdateArrow();

        switch (type)
        {
            case ICON_TYPE.HIT:
                // Pushes nextHitTime 0.1 s ahead so a submit right after the move does not replay
                // over the preview sound.
                nextHitTime = Time.time + 0.1f;

                Singleton<DirectWav>.Instance.ChangeSE((HIT_ID)System.Enum.Parse(typeof(HIT_ID), current.ID));
                Singleton<DirectWav>.Instance.Play();
                break;

            case ICON_TYPE.SKIN:
                SKIN_ID skinId = (SKIN_ID)System.Enum.Parse(typeof(SKIN_ID), current.ID);
                preview.OnUpdatePreview(skinId);
                AudioManager.Instance.PlaySe(isSlideAudio ? AudioManager.SE.SlideOn : AudioManager.SE.SlideOff);
                break;
        }
    }    

    /// <summary>
    /// Does nothing while the highlighted icon is visible. Otherwise it scrolls by whole item steps
    /// until the icon sits at the near edge of the visible run.
    /// </summary>
    private void UpdatePosition()
    {
        if (!current.Rect.IsInside(myRect))
        {
            var inItems = buttons.Where(b => b.Rect.IsInside(myRect));
            var startItemIndex = System.Array.IndexOf(buttons, inItems.First());
            var lastItemIndex = System.Array.IndexOf(buttons, inItems.Last());
            var currentIndex = System.Array.IndexOf(buttons, current);

            var difference = 0;
            // A negative difference scrolls right and a positive one scrolls left. For example,
            // with icons 2 to 6 visible and current at 7, difference is 1 and the strip moves left
            // by one item width plus spacing. With current at 1, difference is −1.
            if (currentIndex < startItemIndex)
            {
                difference = currentIndex - startItemIndex;
            }
            else
            {
                difference = currentIndex - lastItemIndex;
            }

            // One step is the icon width plus the layout spacing. This assumes every icon is the
            // same width as the current one.
            var itemSize = (current.Rect.sizeDelta.x + iconGroup.spacing);
            var pos = iconRect.localPosition;
            pos.x = pos.x + (-itemSize * difference);
            iconRect.localPosition = pos;
        }
    }

    private void UpdateArrow()
    {
        // Finds the first and last icons whose pivots lie inside myRect to decide which arrows to
        // show.
        var inItems = buttons.Where(b => b.Rect.IsInside(myRect));
        var startItemIndex = System.Array.IndexOf(buttons, inItems.First());
        var lastItemIndex = System.Array.IndexOf(buttons, inItems.Last());

        // The left arrow shows when icons exist before the first visible one, and the right arrow
        // shows when icons exist after the last visible one.
        leftArrow.enabled = (startItemIndex > 0);
        rightArrow.enabled = (lastItemIndex < buttons.Length - 1);
    }

    /// <summary>
    /// Moves the equipped mark to the current icon. It is called after a successful equip and
    /// during Init, where current is the saved ID.
    /// </summary>
    private void UpdateEquip()
    {
        for (int i = 0; i < buttons.Length; i++)
            buttons[i].SwitchEquip(false);

        current.SwitchEquip(true);
    }
}

public static class SkinCustom
{
    /// <summary>
    /// Tests only the target's pivot position against inRect, so an icon counts as inside whenever
    /// its pivot is inside, even if its edges overflow.
    /// </summary>
    public static bool IsInside(this RectTransform target, RectTransform inRect)
    {
        return RectTransformUtility.RectangleContainsScreenPoint(inRect, target.position);
    }
}
