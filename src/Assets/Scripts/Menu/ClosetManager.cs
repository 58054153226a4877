/*
 * Opens and closes the closet window with animations and door sounds, and saves the closet when it
 * closes. While the window is active, it replaces the BGM volume with 3 and the hit volume with 9.
 * The saved values are restored on OnDisable or on application quit. isLockUpdate is set while the
 * close animation plays and cleared once the object is deactivated.
 */
using UnityEngine;

[RequireComponent(typeof(Animation))]
public class ClosetManager : MenuWindow
{
    [SerializeField] private GearPreview gearPreveiw = null;
    private Animation anim;

    /// <summary>
    /// Overwritten with the user's real volumes in OnEnable before they are ever restored.
    /// </summary>
    int inVolumnBGM = 9;
    int inVolumnHit = 7;

    protected void Start()
    {
        otherCloseKeys = new KeyCode[]{ KeyCode.LeftControl, KeyCode.RightControl };
    }
    
    protected void OnEnable()
    {
        base.OnEnable();

        if (anim == null)
            anim = GetComponent<Animation>();
        
        inputDelayTime = 0.2f;
        anim.Play("OpenCloset");
        gearPreveiw.SetupGear();
        AudioManager.Instance.PlaySe(AudioManager.SE.OpenDoor);

        // The volume override happens after the window registers, and the previous values are kept
        // so OnDisable can put them back.
        Windows.OpenWindow(this.gameObject);

        inVolumnBGM = BundlePackage.setting.VolumnBGM;
        BundlePackage.setting.VolumnBGM = 3;

        inVolumnHit = BundlePackage.setting.VolumnHit;
        BundlePackage.setting.VolumnHit = 9;
    }

    protected void OnDisable()
    {
        isLockUpdate = false;

        BundlePackage.setting.VolumnBGM = inVolumnBGM;
        BundlePackage.setting.VolumnHit = inVolumnHit;

        Windows.CloseWindow(this.gameObject);
    }

    /// <summary>
    /// Restores the volumes here too, so quitting while the closet is open does not leave the
    /// temporary values in the settings.
    /// </summary>
    private void OnApplicationQuit()
    {
        BundlePackage.setting.VolumnBGM = inVolumnBGM;
        BundlePackage.setting.VolumnHit = inVolumnHit;
    }

    protected void Update()
    {
        // The base input update is skipped while the story tutorial is showing.
        if (!StoryTutorial.isShowTutorial)
            base.Update();
    }

    public void OnOpenCloset()
    {
        this.gameObject.SetActive(true);
    }

    public void OnCloseCloset()
    {
        // Blocks menu input while the close animation plays. OnDisable clears the lock once
        // OnEndClose deactivates the object.
        isLockUpdate = true;

        Singleton<DirectWav>.Instance.ChangeCurrent();
        BundlePackage.closet.Save();
        anim.Play("CloseCloset");
        AudioManager.Instance.PlaySe(AudioManager.SE.CloseDoor);
    }

    private void OnEndClose()
    {
        this.gameObject.SetActive(false);
    }
}
