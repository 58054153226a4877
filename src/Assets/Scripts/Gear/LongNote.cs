/*
 * Extends the base note with a tail sprite and a stretched body line, so one object spans from the
 * head time to the tail time. SetNote runs the base setup, reassigns all three sprites from the
 * current skin, and resets masking and tint. UpdatePosition sizes the body after the base has
 * placed the head. The hit callbacks switch masking and a grey tint across all three images, and
 * ResetNote restores the untouched state so the note can be reused.
 */
using UnityEngine;
using UnityEngine.UI;

public class LongNote : Note
{
    [SerializeField]
    protected Image tailNoteImage;
    [SerializeField]
    protected Image lineImage;

    /// <summary>
    /// Grey tint at 70% alpha, applied to the head, tail and body once the note is missed or
    /// released early.
    /// </summary>
    private Color disableColor = new Color(0.6f, 0.6f, 0.6f, 0.7f);

    public override void SetNote(KEY key, NoteData data, bool isEditMode = false)
    {
        base.SetNote(key, data, isEditMode);

        SwitchMaskable(false);

        SetNote(data.index);

        SwitchColor(true);
    }

    public void SetNote(int index)
    {
        SetNote(BundlePackage.closet.skinID, index);
    }

    /// <summary>
    /// RANDOM resolves to the closet's random skin, and the circle option picks the C sprite
    /// arrays; all of them are indexed by lane.
    /// </summary>
    public void SetNote(SKIN_ID id, int index)
    {
        GearBundle skin = null;
        if (id == SKIN_ID.RANDOM)
        {
            skin = BundlePackage.resourceBundle.GetGearBundle(Closet.randomSkinID);
        }
        else
        {
            skin = BundlePackage.resourceBundle.GetGearBundle(id);
        }

        bool isCircle = BundlePackage.closet.isCircleNote;

        noteImage.sprite = isCircle ? skin.singleNoteC[index] : skin.singleNote[index];
        tailNoteImage.sprite = isCircle ? skin.singleNoteC[index] : skin.singleNote[index];
        lineImage.sprite = isCircle ? skin.longNoteC[index] : skin.longNote[index];
    }

    public override void UpdatePosition()
    {
        base.UpdatePosition();

        float sizeX = rectTransform.sizeDelta.x;
        float positionY = transform.localPosition.y;
        float tailY = Music.Instance.MilliSecToHeight(data.tailMilliSec);
        // The body height is the tail's height minus the head's current local y; for example, a
        // head at 320 and a tail at 480 give a 160-unit body.
        rectTransform.sizeDelta = new Vector2(sizeX, tailY - positionY);
    }

    public override void HitSuccess()
    {
        base.HitSuccess();

        // Only a successfully hit note becomes subject to parent masks, so the held body can be
        // clipped; a failed note stays unmasked.
        SwitchMaskable(true);
    }

    public override void HitFail()
    {
        base.HitFail();

        SwitchMaskable(false);

        SwitchColor(false);
    }

    public override void OneAwayLongNote()
    {
        SwitchColor(false);
    }

    public override void HitEnd()
    {
        if (lineImage != null)
            lineImage.enabled = false;

        if (tailNoteImage != null)
            tailNoteImage.enabled = false;
    }

    public override void ResetNote()
    {
        base.ResetNote();

        tailNoteImage.enabled = true;
        lineImage.enabled = true;

        SwitchMaskable(false);
        SwitchColor(true);
    }

    private void SwitchMaskable(bool isOn)
    {
        noteImage.maskable = isOn;
        tailNoteImage.maskable = isOn;
        lineImage.maskable = isOn;
    }

    private void SwitchColor(bool isAlive)
    {
        noteImage.color = isAlive ? Color.white : disableColor;
        tailNoteImage.color = isAlive ? Color.white : disableColor;
        lineImage.color = isAlive ? Color.white : disableColor;
    }
}
