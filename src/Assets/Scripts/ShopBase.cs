/*
 * Drives the shop window the same way as the achievement window, and also publishes itself as
 * Instance on enable. If the shop opens with isShowShop set and the user has not done the shop
 * tutorial, the tutorial starts 0.8 seconds in. The update lock then stays on until the tutorial
 * calls back.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ShopBase : MenuWindow
{
    public static bool isShowShop;

    public static ShopBase Instance { get; private set; }

    [SerializeField] private Animation anim;
    [SerializeField] private AudioSource source, se;
    [SerializeField] private StoryTutorial tutorial;
    private bool isShowTutorial;

    protected void OnEnable()
    {
        base.OnEnable();

        Windows.OpenWindow(this.gameObject);

        Instance = this;
        isLockUpdate = true;

        StartCoroutine(IETutorial());
    }

    protected void OnDestroy()
    {
        Windows.CloseWindow(this.gameObject);

        isLockUpdate = false;
    }

    public void OnImpact()
    {
        se.Play();
    }

    public void OnEndShow()
    {
        // While a tutorial is pending, the end of the show animation leaves the lock on for the
        // tutorial's callback to release.
        if(!isShowTutorial)
        {
            isLockUpdate = false;
        }
    }

    public void OnCloseShop()
    {
        anim.Play("CloseShop");
        isLockUpdate = true;
        isShowShop = false;

        StartCoroutine(OnFadeOutBGM());
    }

    public void OnEndCloseShop()
    {
        SceneManager.UnloadSceneAsync("Shop");
    }

    public void SwitchLock(bool isLock)
    {
        isLockUpdate = isLock;
    }

    private IEnumerator OnFadeOutBGM()
    {
        while (source.volume > 0f)
        {
            source.volume -= Time.deltaTime * 1.5f;
            yield return null;
        }
    }

    private IEnumerator IETutorial()
    {
        if(isShowShop && !BundlePackage.user.IsTutorial(TUTORIAL.Shop))
        {
            isShowTutorial = true;
            yield return new WaitForSeconds(0.8f);
            tutorial.OnStartTutorial(() =>
            {
                isLockUpdate = false;
            });
        }
    }
}
