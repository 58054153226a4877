/*
 * Extends the main music info panel with story mission and boss-skill lines. The mission always
 * keeps its default text. On boss stages (wave 2, or level 12 or 15), the boss text is chosen from
 * the current stage category, with separate Hell wording for ISEDOL and WAKGOOD, and the
 * boss-skill animation plays. Rank and full-combo images are hidden on every call.
 */
using TMPro;
using UnityEngine;

public class StoryMusicInfo : MainMusicInfo
{
    [Header("Story")]
    [SerializeField]
    private TMP_Text infoMissionText = null;
    [SerializeField]
    private TMP_Text infoBossSkillText = null;
    [SerializeField]
    private Animation infoBossSkillAnim = null; 

    public override void SetupMusicInfo(PlayMusicBundle bundle)
    {
        // The base setup runs first so the story fields and hidden images below take effect over
        // it.
        base.SetupMusicInfo(bundle);

        string mission = "곡 완주하기";
        string boss = "알 수 없음";

        var story = BundlePackage.story;
        if (story.waveIndex == 2 || story.value.storyLevel == 12 || story.value.storyLevel == 15)
        {

            // Categories without a case keep the default boss text, but the animation still plays.
            switch (story.GetCurrentStage().category)
            {
                case STORY_CATEGORY.INE:
                    boss = "현재 체력을 절반으로 만든다.";
                    break;
                case STORY_CATEGORY.JINGBURGER:
                    boss = "모든 스킬 효과를 사용하지 못한다.";
                    break;
                case STORY_CATEGORY.LILPA:
                    boss = "일정 시간 귀를 멀게 해 노래가 들리지 않는다.";
                    break;
                case STORY_CATEGORY.JURURU:
                    boss = "주르르가 등장해 일정 시간 노트를 가린다.";
                    break;
                case STORY_CATEGORY.GOSEGU:
                    boss = "노트가 내려오는 속도가 매우 느려진다.";
                    break;
                case STORY_CATEGORY.VIICHAN:
                    boss = "모든 노트의 판정 범위가 30% 감소한다.";
                    break;
                case STORY_CATEGORY.ISEDOL:
                    if (story.value.difficult == STORY_DIFFICULT.Hell)
                    {
                        boss = "모든 이세돌의 스킬이 발동한다.";
                    }
                    else
                    {
                        boss = "등장하지 않은 이세돌 2명의 스킬이 발동한다.";
                    }
                    break;
                case STORY_CATEGORY.WAKGOOD:
                    if (story.value.difficult == STORY_DIFFICULT.Hell)
                    {
                        boss = "굿 판정까지 데미지를 받는다.";
                    }
                    else
                    {
                        boss = "팬치가 무언가를 준비중입니다.";
                    }
                    break;
            }
            infoBossSkillAnim.Play();
        }

        infoMissionText.text = mission;
        infoBossSkillText.text = boss;
        // Rank and full-combo images are hidden for story songs whatever the base class set.
        rankImage.enabled = false;
        fullComboImage.enabled = false;
    }

}
