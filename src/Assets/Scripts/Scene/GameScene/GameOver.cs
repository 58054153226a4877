/*
 * Runs the game-over sequence. OnGameOver hides the menu and makes the canvas group transparent,
 * then plays the light effect. Outside story mode it records a failed score and checks the
 * FailMother achievement, and it plays the skin's game-over voice. The coroutine then waits 0.3 s,
 * fades the group in over 3 s, waits 0.25 s and calls the virtual EndGameOver, which shows the
 * menu window.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class GameOver : MonoBehaviour
{
    [Header("GameOver")]
    [SerializeField]
    protected GameObject menuWindow;
    [SerializeField]
    private ParticleSystem lightFx;
    [SerializeField]
    private CanvasGroup group;
    
    public virtual void OnGameOver()
    {
        group.alpha = 0;
        menuWindow.SetActive(false);
        lightFx.Play();

        if (!BundlePackage.user.isStoryMode)
        {
            BundlePackage.userRecord.OnRecord(new Lordetra.UserRecord.ScoreBase(), BundlePackage.user.selectedBundle, false, BundlePackage.closet.isPlusMode);
            BundlePackage.archivement.OnCheck(ARCHIVEMENT.FailMother, true);
        }

        SKIN_ID id = BundlePackage.closet.skinID;
        // RANDOM is not a real skin, so it is replaced by Closet.randomSkinID before the gear
        // bundle is looked up.
        if (id == SKIN_ID.RANDOM) id = Closet.randomSkinID;
        AudioManager.Instance.PlayVoice(BundlePackage.resourceBundle.GetGearBundle(id).audio.GetGameOver());

        StartCoroutine(IEGameOver());
    }
    
    private IEnumerator IEGameOver()
    {
        yield return new WaitForSeconds(0.3f);

        float time = 0;
        float maxTime = 3;
        while (true)
        {
            // The clamp makes the last frame land on exactly 3, so alpha ends at 1 and the break
            // fires. For example, 2.99 + 0.02 becomes 3, not 3.01.
            time = Mathf.Clamp(time + Time.deltaTime, 0, maxTime);
            group.alpha = time / maxTime;
            if (time >= maxTime) break;
            yield return null;
        }

        yield return new WaitForSeconds(0.25f);
        EndGameOver();
    }
    
    protected virtual void EndGameOver()
    {
        menuWindow.SetActive(true);
    }
}
