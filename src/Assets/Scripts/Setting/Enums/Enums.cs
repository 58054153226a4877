/// <summary>
/// 게임 전체에서 쓰는 열거형 (JsonUtility 저장은 숫자이므로 순서 고정)
/// </summary>

// 채보 모드 (난이도)
public enum MODE { Messi, Angel, Wakgood, Minsu, None }

public enum GAMEMODE { OFF, PLUS, AUTO, MAX }

public enum PATTERN { OFF, MIRROR, RANDOM, MAX }

// 판정 (None 미만이 판정값)
public enum JUDGE { Perfect, Great, Good, Bad, Miss, None, Count = None }

// 등급 (Noob..Kagae 는 Record.GRADE_VALUE 순서)
public enum RANK { None = -1, Noob, Chicken, Pro, Bob, Hacker, Kagae, Mark }

public enum NOTE { Single, Long }

public enum KEY { Key4, Key5 }

// 한 마디 박자 수 - 3
public enum BEAT_METER { BEAT4 = 1 }

public enum NUMSIGN { Equal, Minus, Plus }

// MemberConvert 의 배열 순서
public enum STORY_CATEGORY { DontShow = -1, INE, JINGBURGER, LILPA, JURURU, GOSEGU, VIICHAN, ISEDOL, WAKGOOD }

public enum MUSIC_CATEGORY { None = -1, INE, JINGBURGER, LILPA, JURURU, GOSEGU, VIICHAN, INTERVIEW, WAKGOOD, WAKTAVERSE, REMIX, Short }

// 메인 화면 카테고리 (MainMusicLister 의 텍스트 순서)
public enum NORMAL_CATEGORY { Favority, All, Isedol, Wakgood, Waktaverse, Remix, Short, New }

// 8개 버튼 오름차순, 그 다음 8개 내림차순
public enum SORTER
{
    DEFAULT_UP, NAME_UP, BPM_UP, TIME_UP, MADE_UP, STORY_UP, LEVEL_UP, MINSU_UP,
    DEFAULT_DOWN, NAME_DOWN, BPM_DOWN, TIME_DOWN, MADE_DOWN, STORY_DOWN, LEVEL_DOWN, MINSU_DOWN,
}

public enum REFRESH_RATE { RATE60, RATE90, RATE120, RATE144, RATE165, RATE180, RATE200, RATE240 }

public enum DISPLAY_MODE { FullScreen, Window }

public enum VIDEO_SHOW { BLIND, THUMNAIL, VIDEO }

public enum CLOSET_OPTION { MODE, PATTERN, RATE, CIRCLE_NOTE, CHARACTER, HIT, SKIN }

// 스킨, 타격음, 아이콘 : 오브젝트 이름으로도 파싱됨 (RANDOM 은 목록의 맨 앞)
public enum SKIN_ID { RANDOM = -1, DEFAULT, INE, JINGBURGER, LILPA, JURURU, GOSEGU, VIICHAN, WAKGOOD, MAX }

public enum HIT_ID { RANDOM = -1, SNARE, CLAP, KICK, MAX }

public enum ICON_ID { DEFAULT, INE, JINGBURGER, LILPA, JURURU, GOSEGU, VIICHAN, WAKGOOD, COUNT }

public enum ICON_TYPE { HIT = 1, SKIN, ICON }

public enum TUTORIAL { Normal, PlusMode, Shop, Story_Boss, Story_Entry, Story_Entry_Hell, TimmingStart, TimmingEnd }

public enum ARCHIVEMENT
{
    Ninety_nine, RandomPlayer, FailMother, AlsoWakgood, SoManyMinsu, HideOnLordetra, Thats_It, SuperRepeat,
    Snail, Waksrada, OhMyEye, WhyClear, ThankYou, PointRich, WJStreamer, WJPlayer, RhythmGhost, RankCollector,
    PerfectPlay, HereIsItLink, HelpMe, Noooo, Hentai, GoodBye, AreYouThere, COUNT
}

public enum CARD
{
    None, Break, Tree, Noobpro, TrueEye, FalseEye, Penchi, Snail, Tool, Bmw, Wakcho, Subscribe, Water, Gomem, Pop, Thief, Drops,
    Noobpro2, Snail2, Tree2, TrueEye2, Bmw2, Tool2, Water2, Wakcho2,
}

public enum CARD_TYPE { Passive1, Debuff, Item, Equip, Nothing }

public enum STORY_DIFFICULT { Easy, Normal, Hard, Trials, Hell }

public enum STORY_STATE { None, Invite, Main1, Main2, Main3, Main4, Win1, Win2, Win3, Defeat1, Defeat2, Defeat3, Clear }

// 새 스토리는 0 (도전) 에서 시작
public enum MUSIC_STATE { Challenge, Clear, Fail }

public enum Point { Left, Right }
