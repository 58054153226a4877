/*
 * Base behaviour for a single chart note drawn as a UI image. SetNote binds the note data, picks
 * the skin sprite for its lane, names the object and places it. The hit callbacks hide the image
 * until ResetNote shows it again for reuse.
 */
using UnityEngine;
using UnityEngine.UI;

public class Note : MonoBehaviour
{
    [Header("Image")]
    [SerializeField]
    protected Image noteImage;

    public RectTransform rectTransform;
    public int comboCount;
    public NoteData data;
    public NOTE type
    {
        get { return data.type; }
    }
    public int noteIndex;

    public virtual void SetNote(KEY key, NoteData data, bool isEditMode = false)
    {
        this.data = data;

        // Position in 64th-of-bar steps, so Music must already be set up; for example, a head at
        // 1000 ms with 31.25 ms per step rounds to 32.
        this.noteIndex = Mathf.RoundToInt((float)(data.headMilliSec / Music.Instance.notePerMilliSec));

        var closet = BundlePackage.closet;
        GearBundle skin = null;
        if(closet.skinID == SKIN_ID.RANDOM)
        {
            skin = BundlePackage.resourceBundle.GetGearBundle(Closet.randomSkinID);
        }
        else
        {
            skin = BundlePackage.resourceBundle.GetGearBundle(closet.skinID);
        }

        gameObject.name = (type == NOTE.Single) ? string.Format("Note_{0}_{1}", noteIndex, data.index) : string.Format("LongNote_{0}_{1}", noteIndex, data.index);
        noteImage.sprite = BundlePackage.closet.isCircleNote ? skin.singleNoteC[data.index] : skin.singleNote[data.index];
        
        UpdatePosition();
        comboCount = data.ComboCount();
    }

    public virtual void UpdatePosition()
    {
        // X comes from the lane index and y from the head time, via Music's current height scale.
        rectTransform.localPosition = new Vector3(GearBack.IndexToLocalX(data.index), Music.Instance.MilliSecToHeight(data.headMilliSec), 0);
    }

    public virtual void HitSuccess()
    {
        noteImage.enabled = false;
    }

    public virtual void HitFail()
    {
        noteImage.enabled = false;
    }

    public virtual void OneAwayLongNote() { }

    public virtual void HitEnd()
    {
        noteImage.enabled = false;
    }

    public virtual void ResetNote()
    {
        noteImage.enabled = true;
    }
}
