/*
 * Holds the story-mode save and the parsed story scripts, and turns the save's level and state
 * into the stage and dialogue to show. Init loads the save through the base class, parses each
 * assigned TextAsset into a Story keyed by asset name, and reconciles maximum HP. NewSaveFile
 * builds a run: it resets cards and HP, draws four of six members, and gives each three songs with
 * modes from GetModes. It then fills the last two stage slots. The Story* methods set storyState
 * from the wave within the current stage, and GetStory reads it back.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class StoryBundle : SaveBundle<StorySaveData>
{
    /// <summary>
    /// Starting maximum HP per difficulty, read by CheckMaxHp and NewSaveFile; the Trials
    /// difficulty uses MAXHP_PAIN.
    /// </summary>
    public static int MAXHP_EASY = 350;
    public static int MAXHP_NORMAL = 350;
    public static int MAXHP_HARD = 300;
    public static int MAXHP_PAIN = 250;
    public static int MAXHP_HELL = 50;

    public TextAsset[] storys; //스토리 파일들

    /// <summary>
    /// 이름으로 저장되는 스토리 담아두는곳
    /// </summary>
    public Dictionary<string, Story> memberStory;

    /// <summary>
    /// storyLevel counts waves, three per stage: level 7 gives stage 2, wave 1. Level -1 gives
    /// stage 0, because (int)(-0.33f) truncates to 0, and wave -1, because C# % keeps the sign.
    /// </summary>
    public int stageIndex => (int)(value.storyLevel / 3f);
    public int waveIndex => value.storyLevel % 3;

    public Stage GetCurrentStage()
    {
        return value.stages[stageIndex];
    }

    public void StoryInvite() => value.storyState = STORY_STATE.Invite;

    public void StoryMain()
    {
        // With a negative storyLevel waveIndex is negative, so no case matches and storyState
        // keeps its previous value; the same holds in StoryWin and StoryDefeat.
        switch (waveIndex)
        {
            case 0: value.storyState = STORY_STATE.Main1; break;
            case 1: value.storyState = STORY_STATE.Main2; break;
            case 2: value.storyState = STORY_STATE.Main3; break;
        }
    }

    public void StoryWin()
    {
        switch (waveIndex)
        {
            case 0: value.storyState = STORY_STATE.Win1; break;
            case 1: value.storyState = STORY_STATE.Win2; break;
            case 2: value.storyState = STORY_STATE.Win3; break;
        }
    }

    public void StoryDefeat()
    {
        switch (waveIndex)
        {
            case 0: value.storyState = STORY_STATE.Defeat1; break;
            case 1: value.storyState = STORY_STATE.Defeat2; break;
            case 2: value.storyState = STORY_STATE.Defeat3; break;
        }
    }

    public void StoryClear() => value.storyState = STORY_STATE.Clear;

    /// <summary>
    /// 스토리 상태에 맞는 콘텐츠 배열을 반환합니다. 
    /// </summary>
    public StoryRow[] GetStory()
    {
        // While the level is negative the intro script is used; otherwise the current stage's
        // category name, lowercased, picks the script.
        string key = string.Empty;
        STORY_STATE _state = value.storyState;

        if (value.storyLevel < 0)
            key = "intro";
        else
            key = value.stages[stageIndex].category.ToString().ToLower();

        // At level 15 (stage 5, wave 0) with the hidden flag set, Win2 is shown once and the flag
        // is cleared, so later calls use the saved state.
        if (value.storyLevel == 15 && StoryGenerator.isClearHidden)
        {
            _state = STORY_STATE.Win2;
            StoryGenerator.isClearHidden = false;
        }

        // On Hell, the third main scene of stages below level 13 reads Main4 instead, so those
        // scripts need a Main4 group or the lookup throws KeyNotFoundException.
        if (value.difficult == STORY_DIFFICULT.Hell && value.storyLevel < 13 && _state == STORY_STATE.Main3)
            return memberStory[key].storyRows[STORY_STATE.Main4];

        return memberStory[key].storyRows[_state];
    }

    /// <summary>
    /// 게임 타입을 반환합니다.
    /// </summary>
    public (MODE, bool)[] GetModes(STORY_DIFFICULT difficult)
    {
        (MODE, bool)[] result = null;

        //난이도별 게임 타입 결정
        switch (difficult)
        {
            // Each table has 16 entries. NewSaveFile reads only the mode of the first twelve, in
            // order, three per member stage.
            case STORY_DIFFICULT.Easy:
                result = new (MODE, bool)[]
                {
                    (MODE.Messi, false), (MODE.Messi, false), (MODE.Messi, false),
                    (MODE.Messi, false), (MODE.Messi, false), (MODE.Messi, false),
                    (MODE.Messi, false), (MODE.Messi, false), (MODE.Messi, false),
                    (MODE.Angel, false), (MODE.Angel, false), (MODE.Angel, false), (MODE.Angel, false),
                    (MODE.None, false), (MODE.None, false),
                    (MODE.Minsu, false)
                };
                break;
            case STORY_DIFFICULT.Normal:
                result = new (MODE, bool)[]
                {
                    (MODE.Angel, false), (MODE.Angel, false), (MODE.Angel, false),
                    (MODE.Angel, false), (MODE.Angel, false), (MODE.Angel, false),
                    (MODE.Angel, false), (MODE.Angel, false), (MODE.Angel, false),
                    (MODE.Wakgood, false), (MODE.Wakgood, false), (MODE.Wakgood, false), (MODE.Wakgood, false),
                    (MODE.None, false), (MODE.None, false),
                    (MODE.Minsu, false)
                };
                break;
            case STORY_DIFFICULT.Hard:
                result = new (MODE, bool)[]
                {
                    (MODE.Angel, false), (MODE.Angel, false), (MODE.Angel, false),
                    (MODE.Wakgood, false), (MODE.Wakgood, false), (MODE.Wakgood, false),
                    (MODE.Wakgood, false), (MODE.Wakgood, false), (MODE.Wakgood, false),
                    (MODE.Wakgood, true), (MODE.Wakgood, true), (MODE.Wakgood, true), (MODE.Wakgood, true),
                    (MODE.None, false), (MODE.None, false),
                    (MODE.Minsu, false)
                };
                break;
            case STORY_DIFFICULT.Trials:
                result = new (MODE, bool)[]
                {
                    (MODE.Wakgood, false), (MODE.Wakgood, false), (MODE.Wakgood, false),
                    (MODE.Wakgood, false), (MODE.Wakgood, false), (MODE.Wakgood, false),
                    (MODE.Wakgood, true), (MODE.Wakgood, true), (MODE.Wakgood, true),
                    (MODE.Wakgood, true), (MODE.Wakgood, true), (MODE.Wakgood, true),
                    (MODE.Minsu, false), (MODE.None, false), (MODE.None, false), (MODE.Minsu, false)
                };
                break;
            case STORY_DIFFICULT.Hell:
                result = new (MODE, bool)[]
                {
                    (MODE.Wakgood, true), (MODE.Wakgood, true), (MODE.Minsu, true),
                    (MODE.Wakgood, true), (MODE.Wakgood, true), (MODE.Minsu, true),
                    (MODE.Wakgood, true), (MODE.Wakgood, true), (MODE.Minsu, true),
                    (MODE.Wakgood, true), (MODE.Wakgood, true), (MODE.Minsu, true),
                    (MODE.Minsu, true), (MODE.None, false), (MODE.None, false), (MODE.Minsu, true)
                };
                break;
        }

        // Stays null for a difficulty not listed in the switch.
        return result;
    }

    public bool IsExistCard(CARD id)
    {
        for (int i = 0; i < value.haveCards.Count; i++)
        {
            if (value.haveCards[i].id == id)
                return true;
        }

        return false;
    }

    /// <summary>
    /// Returns the first owned card with this id, or null when none is owned.
    /// </summary>
    public HaveCard GetHaveCard(CARD id)
    {
        for (int i = 0; i < value.haveCards.Count; i++)
        {
            if (value.haveCards[i].id == id)
                return value.haveCards[i];
        }

        return null;
    }

    public void RemoveHaveCard(HaveCard card)
    {
        // Removes by reference; a card not in the list leaves it unchanged.
        value.haveCards.Remove(card);
    }

    public override void Init(string key, string fileName)
    {
        base.Init(key, fileName);
        //판타버스 스토리 들어있는 텍스트 에셋 모두 넣어주기
        memberStory = new Dictionary<string, Story>();
        foreach(TextAsset t in storys)
        {
            // Two TextAssets with the same name make Add throw ArgumentException.
            memberStory.Add(t.name, new Story(t.text.Trim()));
        }
        // Runs on every Init, so the current HP constants and Bmw card levels are reapplied to the
        // loaded save.
        CheckMaxHp();
    }

    //maxHp의 변경사항을 체크합니다.
    private void CheckMaxHp()
    {
        int beforeMaxHp = value.maxHp;

        // Maximum HP is rebuilt from scratch: the difficulty base plus the Value of each Bmw card
        // level from 1 up to the owned level. Example: Hard with Bmw at level 2 gives 300 +
        // level-1 Value + level-2 Value.
        value.maxHp = value.difficult switch
        {
            STORY_DIFFICULT.Easy => MAXHP_EASY,
            STORY_DIFFICULT.Normal => MAXHP_NORMAL,
            STORY_DIFFICULT.Hard => MAXHP_HARD,
            STORY_DIFFICULT.Trials => MAXHP_PAIN,
            STORY_DIFFICULT.Hell => MAXHP_HELL,
            _ => 100
        };
        //기존에 가지고 있던 것 maxHp에 추가
        HaveCard bmw = GetHaveCard(CARD.Bmw);
        if (bmw != null)
        {
            for (int i = 1; i <= bmw.level; i++)
            {
                Card card = BundlePackage.resourceBundle.GetCard(CARD.Bmw, i);
                value.maxHp += card.Value;
            }
        }
        //maxHp가 조절됐다면, 나머지도 조절
        int addedMaxHp = value.maxHp - beforeMaxHp;
        // Only the difference is applied, so lost HP is kept. If maxHp goes from 300 to 320, hp
        // and failHp both rise by 20. A drop lowers them by the same amount, with no clamping.
        if(addedMaxHp != 0)
        {
            value.hp += addedMaxHp;
            value.failHp += addedMaxHp;
        }

        Save();
    }

    public void NewSaveFile(STORY_DIFFICULT difficult)
    {
        value.haveCards = new List<HaveCard>();

        //최초 보유 카드를 지급
        value.difficult = difficult;

        // Only Easy starts with cards, Tree and Snail at level 1; every difficulty starts at full
        // HP.
        switch (value.difficult)
        {
            case STORY_DIFFICULT.Easy:
                value.maxHp = value.hp = MAXHP_EASY;
                value.haveCards.Add(new HaveCard(BundlePackage.resourceBundle.GetCard(CARD.Tree, 1)));
                value.haveCards.Add(new HaveCard(BundlePackage.resourceBundle.GetCard(CARD.Snail, 1)));
                break;
            case STORY_DIFFICULT.Normal:
                value.maxHp = value.hp = MAXHP_NORMAL;
                break;
            case STORY_DIFFICULT.Hard:
                value.maxHp = value.hp = MAXHP_HARD;
                break;
            case STORY_DIFFICULT.Trials:
                value.maxHp = value.hp = MAXHP_PAIN;
                break;
            case STORY_DIFFICULT.Hell:
                value.maxHp = value.hp = MAXHP_HELL;
                break;
        }

        // Level -1 is the pre-stage intro; GetStory uses the intro script while the level is
        // negative.
        value.storyLevel = -1;

        value.isBeforeFail = false;
        value.downLevelCount = 0;

        // Indices 0–3 hold the four drawn members, 4 the ISEDOL stage and 5 the WAKGOOD stage.
        value.stages = new Stage[6];   //우왁굳, 이세돌 포함

        value.isReadStory = false;

        value.isStoryData = true;

        // 1. 참여하는 멤버 선정
        STORY_CATEGORY[] category = new STORY_CATEGORY[] { 
            STORY_CATEGORY.INE, STORY_CATEGORY.JINGBURGER, 
            STORY_CATEGORY.LILPA, STORY_CATEGORY.JURURU, 
            STORY_CATEGORY.GOSEGU, STORY_CATEGORY.VIICHAN 
        }; //이벤트를 제외하고 멤버의 수만큼만 랜덤으로 뽑습니다.

        //최초 한번 셔플
        category.Shuffle(Random.Range(400, 900));
        //앞에서 부터 뽑기
        STORY_CATEGORY[] target = new STORY_CATEGORY[4];
        // The six candidates were shuffled, so the first four give four distinct members per run.
        for (int i = 0; i < 4; i++)
        {
            target[i] = category[i];
        }

        // Gathers every song used by member stages so the WAKGOOD stage avoids repeating one.
        List<string> selectedMusicName = new List<string>();


        // 2.게임 타입 설정
        (MODE, bool)[] modes = GetModes(value.difficult);
        // modeIndex walks the GetModes table in pick order, three per member stage; stageIndex
        // fills stages from 0.
        int modeIndex = 0;
        int stageIndex = 0;
        
        // 3.Stage 추가
        //민수와 히든 스테이지
        if (value.difficult == STORY_DIFFICULT.Hell)
        {
            //Minsu *4
            MinsuBundle[] minsuBundles = new MinsuBundle[4];
            // On Hell each member first gets one random song that offers a Minsu mode; MinsuBundle
            // switches it to that mode.
            int minsuBundleIndex = 0;
            foreach (STORY_CATEGORY s in target)
            {
                STORY_CATEGORY member = s;

                PlayMusicBundle[] b = BundlePackage.allBundles.Where(b => b.info.storyCategory == member && b.IsContains(MODE.Minsu)).ToArray();
                b.Shuffle(50);

                // A member with no matching song leaves b empty, so Random.Range(0, 0) returns 0
                // and b[0] throws.
                minsuBundles[minsuBundleIndex++] = new MinsuBundle(member, b[Random.Range(0, b.Length)]);
            }
            // sorting
            System.Array.Sort(minsuBundles, (a, b) => 
                a.bundle.sheet.level < b.bundle.sheet.level ? -1 : (
                    a.bundle.sheet.level > b.bundle.sheet.level ? 1 : 0
                )
            );

            // minsuBundles was sorted by sheet level ascending, so stages 0–3 run from the member
            // with the easiest Minsu song to the hardest.
            foreach (MinsuBundle s in minsuBundles) {
                MinsuBundle member = s;
                // The other two songs come from the same member, excluding the Minsu song by root
                // file name; fewer than two makes b[i] throw.
                PlayMusicBundle[] b = BundlePackage.allBundles.Where(b => b.info.storyCategory == member.id && b.rootFileName != member.bundle.rootFileName).ToArray();
                b.Shuffle();

                PlayMusicBundle[] _bundles = new PlayMusicBundle[3];
                for (int i = 0; i < 2; i++)
                {
                    _bundles[i] = b[i];
                }
                _bundles[2] = member.bundle;

                for (int i = 0; i < _bundles.Length; i++)
                {
                    // Modes follow pick order, not play order. The Hell table has Minsu at entries
                    // 2, 5, 8 and 11, which matches the Minsu song at index 2, so its mode stays
                    // Minsu.
                    _bundles[i].ChangeMode(modes[modeIndex++].Item1);
                }

                //정렬된 파일들로 등장하도록 함
                _bundles = _bundles.OrderBy(a => a.sheet.level).ToArray();

                string[] rootFileNames = _bundles.Select(a => a.rootFileName).ToArray();
                
                selectedMusicName.AddRange(rootFileNames);
                value.stages[stageIndex++] = new Stage(member.id, rootFileNames);
            }
        }
        else
        {
            foreach (STORY_CATEGORY s in target)
            {
                STORY_CATEGORY id = s;

                // Only songs with Messi, Angel and Wakgood modes qualify, so any mode from the
                // Easy–Trials tables can be applied; fewer than three matches makes b[i] throw.
                PlayMusicBundle[] b = BundlePackage.allBundles.Where(b => b.info.storyCategory == id && 
                                                                    b.IsContains(MODE.Messi) && 
                                                                    b.IsContains(MODE.Angel) &&
                                                                    b.IsContains(MODE.Wakgood)).ToArray();
                //3개의 노래 랜덤으로 가져오기
                b.Shuffle();
                PlayMusicBundle[] _bundles = new PlayMusicBundle[3];
                for (int i = 0; i < 3; i++)
                {
                    _bundles[i] = b[i];
                }

                //난이도별 게임타입 결정
                for (int i = 0; i < _bundles.Length; i++)
                {
                    _bundles[i].ChangeMode(modes[modeIndex++].Item1);
                }

                _bundles = _bundles.OrderBy(b => b.sheet.level).ToArray();

                string[] rootFileNames = _bundles.Select(a => a.rootFileName).ToArray();

                selectedMusicName.AddRange(rootFileNames);

                value.stages[stageIndex++] = new Stage(id, rootFileNames);
            }

            Stage[] _stage = new Stage[4];
            for (int i = 0; i < 4; i++)
            {
                _stage[i] = value.stages[i];
            }
            // The four member stages are reordered by the average sheet level of their three
            // songs, lowest first. Each name is looked up again in allBundles, and First throws if
            // none match. The Hell branch orders by Minsu song level instead.
            _stage = _stage.OrderBy(stage => stage.readyList.Select(rootName => BundlePackage.allBundles.Where(b => b.rootFileName == rootName).First()).Average(a => a.sheet.level)).ToArray();

            for (int i = 0; i < 4; i++)
            {
                value.stages[i] = _stage[i];
            }
        }
        
        // 4.이세돌 스테이지 추가
        if (value.difficult >= STORY_DIFFICULT.Trials)
            value.stages[4] = new Stage(STORY_CATEGORY.ISEDOL, "Rewind");
        else
        {
            var songs = BundlePackage.allBundles.Where(b => b.info.storyCategory == STORY_CATEGORY.ISEDOL).Select(b => b.rootFileName).ToArray();
            songs.Shuffle();
            value.stages[4] = new Stage(STORY_CATEGORY.ISEDOL, songs[0]);
        }

        // 5. 작곳 스테이지 추가
        if (value.difficult == STORY_DIFFICULT.Hell)
            value.stages[5] = new Stage(STORY_CATEGORY.WAKGOOD, "Only You");
        else
        {
            // Level bounds for the final stage are 16 and 19 on Easy and Normal, 20 and 23 on Hard
            // and Trials, passed to ContainsLevel.
            int min = 0;
            int max = 0;
            //stage 6
            switch (difficult) { 
                case STORY_DIFFICULT.Easy : case STORY_DIFFICULT.Normal:
                    min = 16;
                    max = 19;
                    break;
                case STORY_DIFFICULT.Hard : case STORY_DIFFICULT.Trials:
                    min = 20;
                    max = 23;
                    break;
            }

            // A random WAKGOOD song with a Minsu mode in that range, not used by any member stage;
            // no match makes b[0] throw.
            PlayMusicBundle[] b = BundlePackage.allBundles.Where(
                b => !selectedMusicName.Contains(b.rootFileName) && 
                b.info.storyCategory == STORY_CATEGORY.WAKGOOD && 
                b.IsContains(MODE.Minsu) && b.ContainsLevel(min, max)
            ).ToArray();

            b.Shuffle();
            value.stages[5] = new Stage(STORY_CATEGORY.WAKGOOD, b[0].rootFileName);
        }

        Save();
    }

    /// <summary>
    /// Pairs a member with its chosen song and switches that song to Minsu mode on creation.
    /// </summary>
    private class MinsuBundle
    {
        public STORY_CATEGORY id;
        public PlayMusicBundle bundle;

        public MinsuBundle(STORY_CATEGORY member, PlayMusicBundle bundle)
        {
            id = member;
            this.bundle = bundle;
            bundle.ChangeMode(MODE.Minsu);
        }
    }

    public void SaveStory() => Save();
    /// <summary>
    /// Reads the save again and writes it straight back.
    /// </summary>
    public void ReloadStory() 
    {
        Load(); 
        Save(); 
    }
}
