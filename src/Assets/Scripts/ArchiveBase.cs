/*
 * Drives the achievement window. On enable it passes its object to Windows.OpenWindow and sets the
 * inherited isLockUpdate flag. Closing plays the CloseArchive animation, fades the background
 * music, and through OnEndClose unloads the Archivement scene. OnSubmit keeps the lock on until
 * the achievement popup has finished.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ArchiveBase : MenuWindow
{
    public static bool isShowArchivement;

    [SerializeField] private Animation anim;
    [SerializeField] private AudioSource source, se;

    protected void OnEnable()
    {
        base.OnEnable();

        Windows.OpenWindow(this.gameObject);
        isLockUpdate = true;
    }

    protected void OnDestroy()
    {
        Windows.CloseWindow(this.gameObject);

        isLockUpdate = false;
    }

    public void OnSubmit()
    {
        StartCoroutine(IELocked());
    }

    /// <summary>
    /// Keeps the lock while ArchivementPopup is showing, then for three more end-of-frame waits
    /// before releasing it.
    /// </summary>
    private IEnumerator IELocked()
    {
        isLockUpdate = true;
        Popup popup = Popup.Instance;
        while (popup.IsShowing)
        {
            yield return null;
        }

        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        isLockUpdate = false;
    }

    public void OnImpact()
    {
        se.Play();
    }

    public void OnEndShow()
    {
        isLockUpdate = false;
    }

    public void OnEndClose()
    {
        SceneManager.UnloadSceneAsync("Archivement");
    }

    public void OnCloseArchivement()
    {
        anim.Play("CloseArchive");
        isLockUpdate = true;
        isShowArchivement = false;

        StartCoroutine(OnFadeOutBGM());
    }

    /// <summary>
    /// Lowers the volume by 1.5 per second, so a source at 1.0 reaches 0 after about 0.67 seconds;
    /// AudioSource clamps volume at 0, which ends the loop.
    /// </summary>
    private IEnumerator OnFadeOutBGM()
    {
        while (source.volume > 0f)
        {
            source.volume -= Time.deltaTime * 1.5f;
            yield return null;
        }
    }
}
