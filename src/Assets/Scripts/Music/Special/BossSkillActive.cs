/*
 * Plays a boss-skill cutscene. SetupBossSkill loads the boss portrait, the room background and a
 * voice clip, and ActiveSkill then starts that voice and one of two clips on the shared Animation.
 * Start subscribes to the note generator's pause and unpause events. On pause both clips freeze at
 * speed 0 and whichever voices are playing are paused, and on unpause only those voices are
 * resumed. OnJammer swaps the member voice for the jammer voice and starts the particle effect.
 */
using UnityEngine;
using UnityEngine.UI;

public class BossSkillActive : MonoBehaviour
{
    [SerializeField] private Image bossImage;
    [SerializeField] private Image bossRoomImage;
    [SerializeField] private AudioSource memberVoice;
    [SerializeField] private AudioSource jammerVoice;
    [SerializeField] private ParticleSystem jammerFx;
    [SerializeField] private Animation anim;

    private bool isPlayingBossVoice;
    private bool isPlayingJammerVoice;

    // Start is called before the first frame update
    void Start()
    {
        NoteGenerator.Instance.onPauseGame += OnPauseGame;
        NoteGenerator.Instance.onUnpauseGame += OnUnpauseGame;

        // At gear position 2 the whole object is mirrored and turned 180° about Y. Each image then
        // gets its own 180° turn on top of the parent's.
        int gearPosition = BundlePackage.setting.GetGearPosition(out float _);
        if(gearPosition == 2)
        {
            CustomMethod.FlipLocalX(transform, gearPosition == 2);

            transform.Rotate(Vector3.up * 180.0f);
            bossImage.transform.Rotate(Vector3.up * 180.0f);
            bossRoomImage.transform.Rotate(Vector3.up * 180.0f);
        }
    }

    private void OnPauseGame()
    {
        anim["BossSkillActive"].speed = 0;
        anim["BossSkillJammer"].speed = 0;

        // The flags are recorded before pausing so OnUnpauseGame restarts only the voices that
        // were actually playing.
        isPlayingBossVoice = memberVoice.isPlaying;
        isPlayingJammerVoice = jammerVoice.isPlaying;

        if(isPlayingBossVoice) memberVoice.Pause();
        if(isPlayingJammerVoice) jammerVoice.Pause();
    }

    private void OnUnpauseGame()
    {
        anim["BossSkillActive"].speed = 1;
        anim["BossSkillJammer"].speed = 1;

        if(isPlayingBossVoice) memberVoice.Play();
        if(isPlayingJammerVoice) jammerVoice.Play();
    }

    public void SetupBossSkill(STORY_CATEGORY boss)
    {
        // Story level 15 overrides the boss, using key 'p' and background 1. Otherwise the
        // background index is the enum value plus 2, so a boss with value 3 gives "b05".
        char member = BundlePackage.story.value.storyLevel == 15 ? 'p' : MemberConvert.ToKey(boss);
        int bg = BundlePackage.story.value.storyLevel == 15 ? 1 : (int)boss + 2;

        // Asset names are the member key followed by a two-character suffix: "01" for the portrait
        // and "08" for the voice.
        bossImage.sprite = BundlePackage.resourceBundle.GetMemberSprite(member + "01");
        bossRoomImage.sprite = BundlePackage.resourceBundle.GetBackground("b0" + bg);

        memberVoice.clip = BundlePackage.resourceBundle.GetVoice(member + "08");
    }

    public void ActiveSkill(bool isJammer)
    {
        memberVoice.Play();

        // Stop comes before Play so a repeated call starts the chosen clip again from its
        // beginning.
        anim.Stop();
        anim.Play(isJammer ? "BossSkillJammer" : "BossSkillActive");
    }

    private void OnJammer()
    {
        memberVoice.Stop();
        jammerVoice.Play();

        jammerFx.gameObject.SetActive(true);
        jammerFx.Play();
    }
}
