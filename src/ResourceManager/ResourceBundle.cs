/*
 * Serves the game's assets from a single ScriptableObject asset. Sprites, voices, icons and
 * materials are found by scanning for a matching asset name. Frames, colors and mode sprites are
 * read by using an enum's integer value as an array index. Init builds two card lists in code,
 * story cards and equip cards, and takes their sprites from GetCardSprite. GetCard, GetCardEquip,
 * GetNormalCard and GetEquipCard read those lists. GetCardGacha filters the story list against the
 * saved run in BundlePackage.story and draws three cards by weight, so Init must run before any of
 * these.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ResourceBundle : ScriptableObject
{
    [Header("Sprite")]
    [SerializeField] Sprite[] backgrounds;
    [SerializeField] Sprite[] characters;
    [SerializeField] Sprite[] cardSprites;
    /// <summary>
    /// cardFrames and cardTypeColors are both indexed by (int)CARD_TYPE, so their entries must
    /// follow the enum's order.
    /// </summary>
    [SerializeField] Sprite[] cardFrames;
    /// <summary>
    /// GetModeSprite indexes this array by (int)MODE, so entries must follow that enum's order.
    /// </summary>
    [SerializeField] ModeSprite[] modeSprites;

    [Header("Archivement")]
    [SerializeField] Sprite[] archiveFrames;
    [SerializeField] Sprite[] archiveSprites;

    [Header("Gear")]
    [SerializeField] GearBundle[] gearBundles;

    [Header("Audio")]
    [SerializeField] AudioClip[] voices;

    [Header("Card")]
    [SerializeField] Color[] cardTypeColors;
    /// <summary>
    /// Both card lists are replaced by InitCard, so anything serialized into them is discarded once
    /// Init runs.
    /// </summary>
    [SerializeField] List<Card> storyCardList;
    [SerializeField] List<Card> equipCardList;

    [Header("Icon")]
    [SerializeField] Sprite[] icons;

    
    [Header("Material")]
    [SerializeField] Material[] materials;

    /// <summary>
    /// A null or empty name falls back to the sprite named "b00". The scan returns the first sprite
    /// whose name matches exactly, or null if none does.
    /// </summary>
    public Sprite GetBackground(string name)
    {
        if (string.IsNullOrEmpty(name))
            name = "b00";

        foreach (var b in backgrounds)
        {
            if (b.name == name)
                return b;
        }

        return default;
    }
    /// <summary>
    /// Unlike GetBackground, a null or empty name here returns null instead of falling back to a
    /// default sprite.
    /// </summary>
    public Sprite GetMemberSprite(string name)
    {
        if (string.IsNullOrEmpty(name))
            return default;

        foreach (var b in characters)
        {
            if (b.name == name)
                return b;
        }

        return default;
    }

    /// <summary>
    /// The enum name is lowercased and every "2" is removed, so a variant shares its base card's
    /// sprite: CARD.Tree2 gives "tree2" and then "tree". Because every "2" is stripped, sprite
    /// names cannot contain that digit.
    /// </summary>
    public Sprite GetCardSprite(CARD id)
    {
        string name = id.ToString().ToLower();
        if (string.IsNullOrEmpty(name))
            return default;
        name = name.Replace("2", string.Empty);
        foreach (var b in cardSprites)
        {
            if (b.name == name)
                return b;
        }

        return default;
    }
    /// <summary>
    /// Uses the raw index, so a value outside archiveFrames throws IndexOutOfRangeException.
    /// </summary>
    public Sprite GetArchiveFrame(int index)=> archiveFrames[index];

    /// <summary>
    /// Matches the lowercased enum name as is, without the "2" stripping that GetCardSprite does.
    /// </summary>
    public Sprite GetArchiveSprite(ARCHIVEMENT id)
    {
        string name = id.ToString().ToLower();
        if (string.IsNullOrEmpty(name))
            return default;
        foreach (var b in archiveSprites)
        {
            if (b.name == name)
                return b;
        }

        return default;
    }
    public AudioClip GetVoice(string name)
    {
        if (string.IsNullOrEmpty(name))
            return default;

        foreach (var b in voices)
        {
            if (b.name == name)
                return b;
        }

        return default;
    }
    public Sprite GetCardFrame(CARD_TYPE cardType) => cardFrames[(int)cardType];
    public Color GetCardTypeColor(CARD_TYPE cardType) => cardTypeColors[(int)cardType];
    /// <summary>
    /// Returns the first bundle whose gearID matches, or gearBundles[0] when none matches. An empty
    /// array throws before the search starts.
    /// </summary>
    public GearBundle GetGearBundle(SKIN_ID gearID)
    {
        var bundle = gearBundles[0];
        for (int i = 0; i < gearBundles.Length; i++)
        {
            if (gearBundles[i].gearID == gearID)
            {
                bundle = gearBundles[i];
                break;
            }
        }
        return bundle;
    }

    /// <summary>
    /// Icons are named "&lt;type&gt;_&lt;id&gt;", so type "skin" with id "3" looks for "skin_3".
    /// The lookup returns null when nothing matches.
    /// </summary>
    public Sprite GetIcon(string type, string id)
    {
        string findName = type + "_" + id;
        return icons.FirstOrDefault(icon => icon.name == findName);
    }

    public Material GetMaterial(string name) => materials.FirstOrDefault(material => material.name == name);


    /// <summary>
    /// Must run before any card getter, because the card lists are only created in InitCard.
    /// </summary>
    public void Init()
    {
        InitCard();
    }
    void InitCard()
    {
        //Story 카드
        storyCardList = new List<Card>();
        // The order of this list is the order GetCardGacha walks, so together with the random roll
        // it decides which card a draw lands on.
        storyCardList.Add(new Card(CARD.Break, CARD_TYPE.Passive1, GetCardSprite(CARD.Break), true, 0.7f, "깨부", "게임 오버 시\n<color=#39F1F0>{0}%</color>의 확률로\n개같이 부활\n<size=90%>(체력 100% 회복)</size>", 15, 20, 30));
        storyCardList.Add(new Card(CARD.Tree, CARD_TYPE.Passive1, GetCardSprite(CARD.Tree), true, 0.9f, "참나무", "매 게임마다\n피격 시 데미지를\n5초간 막아주는 나무를\n<color=#39F1F0>{0}</color>개 소지 한다", 1, 2, 3));
        storyCardList.Add(new Card(CARD.Noobpro, CARD_TYPE.Passive1, GetCardSprite(CARD.Noobpro), true, 0.8f, "눕프로해커", "MISS 판정 시\n<color=#39F1F0>{0}%</color> 확률로\n레게노가 된다.", 10, 20, 30));
        storyCardList.Add(new Card(CARD.TrueEye, CARD_TYPE.Passive1, GetCardSprite(CARD.TrueEye), true, 0.7f, "객관안", "모든 노트의 판정 범위가\n<color=#39F1F0>{0}%</color> 증가한다.", 10, 20, 30));
        storyCardList.Add(new Card(CARD.FalseEye, CARD_TYPE.Debuff, GetCardSprite(CARD.FalseEye), true, 0.2f, "서른안", "모든 노트의 판정 범위가\n<color=#F93763>{0}%</color> 감소한다.", 10, 20, 30));
        storyCardList.Add(new Card(CARD.Penchi, CARD_TYPE.Passive1, GetCardSprite(CARD.Penchi), true, 0.5f, "팬치", "스테이지 클리어 시\n체력을 <color=#39F1F0>{0}%</color> 회복한다.", 10, 15, 20));
        storyCardList.Add(new Card(CARD.Snail, CARD_TYPE.Passive1, GetCardSprite(CARD.Snail), true, 1, "깜찍이", "100콤보당\n<color=#39F1F0>{0}%</color>의 체력을 회복한다.", 1, 3, 5));
        storyCardList.Add(new Card(CARD.Tool, CARD_TYPE.Passive1, GetCardSprite(CARD.Tool), true, 0.9f, "치즐도구", "받는 데미지가\n영구적으로 <color=#39F1F0>{0}</color> 감소한다.\n<size=90%>기본 데미지:10</size>", 2, 3, 5));
        storyCardList.Add(new Card(CARD.Bmw, CARD_TYPE.Passive1, GetCardSprite(CARD.Bmw), true, 1, "페리도트그린", "최대 체력이\n추가로 <color=#39F1F0>{0}</color> 증가한다.", 20, 30, 40));
        storyCardList.Add(new Card(CARD.Wakcho, CARD_TYPE.Item, GetCardSprite(CARD.Wakcho), true, 0.5f, "" +
            "?쓰지마세요 그럼", "다음 이세돌이\n<color=#F93763>방해 효과</color>를\n사용하지 못하게 한다.\n<size=90%>(자동 사용)</size>"));
        storyCardList.Add(new Card(CARD.Subscribe, CARD_TYPE.Item, GetCardSprite(CARD.Subscribe), true, 0.4f, "구독", "다음 노래의 난이도가\n <color=#39F1F0>한 단계</color> 내려간다.\n<size=90%>(자동 사용)", 1));
        storyCardList.Add(new Card(CARD.Water, CARD_TYPE.Item, GetCardSprite(CARD.Water), false, 0.8f, "산펠레그리노", "최대 체력의\n<color=#39F1F0>20%</color>를 회복한다."));
        storyCardList.Add(new Card(CARD.Gomem, CARD_TYPE.Item, GetCardSprite(CARD.Gomem), false, 0.6f, "고멤무스메", "보상 카드 목록을\n다시 뽑는다."));
        storyCardList.Add(new Card(CARD.Pop, CARD_TYPE.Nothing, GetCardSprite(CARD.Pop), false, 0.3f, "튀어오르기", "아무일도 일어나지 않는다."));
        storyCardList.Add(new Card(CARD.Thief, CARD_TYPE.Item, GetCardSprite(CARD.Thief), false, 0.5f, "돚거", "무작위 소지 카드의\n레벨을 <color=#39F1F0>1</color> 올린다."));
        storyCardList.Add(new Card(CARD.Drops, CARD_TYPE.Item, GetCardSprite(CARD.Drops), false, 0.3f, "!드롭스", "모든 소지 카드의\n레벨을 <color=#39F1F0>1</color> 올린다."));

        //Equip 카드
        equipCardList = new List<Card>();
        // Equip entries pass the base card's id to GetCardSprite, so they reuse the story card's
        // sprite.
        equipCardList.Add(new Card(CARD.Noobpro2, CARD_TYPE.Equip, GetCardSprite(CARD.Noobpro), true, 0, "눕프로해커J", "MISS 판정 시\n<color=#39F1F0>{0}%</color> 확률로\n레게노가 된다.", 10, 0));
        equipCardList.Add(new Card(CARD.Snail2, CARD_TYPE.Equip, GetCardSprite(CARD.Snail), true, 0, "깜찍이J", "노트를 150개 타격 시\n체력을 <color=#39F1F0>{0}%</color> 회복한다.", 5, 0));
        equipCardList.Add(new Card(CARD.Tree2, CARD_TYPE.Equip, GetCardSprite(CARD.Tree), true, 0, "참나무J", "피격 시 데미지를\n5초간 막아주는 나무를\n<color=#39F1F0>{0}</color>개 소지 한다", 1, 0));
        equipCardList.Add(new Card(CARD.TrueEye2, CARD_TYPE.Equip, GetCardSprite(CARD.TrueEye), true, 0, "객관안J", "모든 노트의 판정 범위가\n<color=#39F1F0>{0}%</color> 증가한다.", 20, 0));
        equipCardList.Add(new Card(CARD.Bmw2, CARD_TYPE.Equip, GetCardSprite(CARD.Bmw), true, 0, "페리도트그린J", "최대 체력이\n추가로 <color=#39F1F0>{0}%</color> 증가한다.", 20, 0));
        equipCardList.Add(new Card(CARD.Tool2, CARD_TYPE.Equip, GetCardSprite(CARD.Tool), true, 0, "치즐도구J", "받는 데미지가\n<color=#39F1F0>{0}%</color> 감소한다.", 15, 0));
        equipCardList.Add(new Card(CARD.Water2, CARD_TYPE.Equip, GetCardSprite(CARD.Water), true, 0, "산펠레그리노J", "노트 타격 시 회복량이\n<color=#39F1F0>{0}배</color> 증가한다.</size>", 2, 0));
        equipCardList.Add(new Card(CARD.Wakcho2, CARD_TYPE.Equip, GetCardSprite(CARD.Wakcho), true, 0, "?죽지마세요 그럼", "체력이 {0}이하가 되어도\n<color=#F93763>게임오버</color> 되지 않는다.", 0, 0));
    }

    /// <summary>
    /// ToArray returns a new array, so resizing the result does not change equipCardList.
    /// </summary>
    public Card[] GetNormalCard() => equipCardList.ToArray();


    /// <summary>
    /// First throws InvalidOperationException when id is not in the story list, for example an
    /// equip id such as Tree2. LevelUp is called level minus one times: level 1 gives no calls and
    /// level 3 gives two.
    /// </summary>
    public Card GetCard(CARD id, int level)
    {
        var card = storyCardList.Where(c => c.id == id).First().GetCopy();
        for (int i = 1; i < level; i++)
        {
            card.LevelUp();
        }

        return card;
    }

    public Card GetCardEquip(CARD id)
    {
        // Returns the list entry itself without calling GetCopy, unlike GetCard. An id missing
        // from the list makes First throw.
        return equipCardList.Where(c => c.id == id).First();
    }

    /// <summary>
    /// Builds the candidates from story cards not excluded by the save state, levels each one to
    /// the owned level, then draws up to three without replacement, each weighted by its Weight.
    /// </summary>
    public Card[] GetCardGacha()
    {
        var save = BundlePackage.story.value;
        var handCards = save.haveCards;
        // exceptCards is a deferred LINQ query, so it runs again on each Contains call. Owned
        // cards at max level are never offered again.
        var exceptCards = handCards.Where(c => c.isMaxLevel).Select(c => c.id);

        List<Card> candidates = new List<Card>();
        foreach (var c in storyCardList)
        {
            if (exceptCards.Contains(c.id))
                continue;
            //가지고있으면 해당 레벨로 맞추고 뽑기
            var card =c.GetCopy ();
            var haveCard = handCards.Where(h => h.id == card.id);
            if(haveCard.Count()>0)
            {
                var have= haveCard.First ();
                // Applies LevelUp have.level times to what GetCopy returned, so an owned card at
                // level 2 gets two calls.
                for (int i = 0; i < have.level; i++)
                {
                    card.LevelUp();
                }
            }

            // Wakcho is left out whenever IsExistCard reports it is already held.
            if (c.id == CARD.Wakcho)
            {
                if (BundlePackage.story.IsExistCard( CARD.Wakcho))
                    continue;
            }
            var storyBundle = BundlePackage.story;

            // Subscribe is offered only when storyLevel is below 13 and the next level's entry
            // from GetModes for the current difficulty has Item1 above 0. For example, storyLevel
            // 5 checks index 6.
            if (c.id == CARD.Subscribe)
            {
                if (storyBundle.value.storyLevel >= 13)
                    continue;
                else
                {
                    var next = storyBundle.value.storyLevel + 1;
                    if (storyBundle.GetModes(storyBundle.value.difficult)[next].Item1 <= 0)
                        continue;
                }
            }
            // Water is left out while hp is at or above maxHp.
            if (c.id == CARD.Water && save.hp >= save.maxHp)
                continue;

            candidates.Add(card);

        }
        // Each draw removes the chosen card from candidates. With fewer than three candidates, the
        // slots left over stay null.
        var select = new Card[3];
        for (int i = 0; i < select.Length; i++)
        {
            var total = candidates.Select(q => q.Weight).Sum();
            // Worked draw: weights 0.7, 0.9 and 0.8 give a total of 2.4. A random value of 0.5
            // gives 1.2. The running sum 0.7 is below 1.2, so the loop continues; the sum 1.6 is
            // not, so the second card is picked.
            var select_weight = total * UnityEngine.Random.value;
            float value = 0;
            for (int n = 0; n < candidates.Count; n++)
            {
                value += candidates[n].Weight;
                if (select_weight > value)
                    continue;
                select[i] = candidates[n];
                candidates.RemoveAt(n);
                break;
            }
        }


        return select;
    }

    /// <summary>
    /// Indexes by the enum's integer value; a value past the array's end throws.
    /// </summary>
    public ModeSprite GetModeSprite(MODE mode)
    {
        return modeSprites[(int)mode];
    }

    /// <summary>
    /// Raw list index; anything outside 0 to Count-1 throws ArgumentOutOfRangeException.
    /// </summary>
    public Card GetEquipCard(int index)
    {
        return equipCardList[index];
    }

    /// <summary>
    /// Holds the on and off sprites for the normal and plus variants of one mode. It is
    /// Serializable so it can be filled in the Inspector.
    /// </summary>
    [System.Serializable]
    public class ModeSprite
    {
        public Sprite normalOff;
        public Sprite normalOn;
        public Sprite plusOff;
        public Sprite plusOn;
    }
}
