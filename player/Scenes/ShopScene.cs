// Scene Shop (additive, F10 in Main): ShopBase with its clips and the first-visit tutorial, the
// popups, and one ShopManager per kind of item (gears, hit sounds, icons; ←/→ between them)
// holding what the shop sells.
using System.Linq;
using Lordetra.Shop;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

public static partial class Game
{
    /// <summary>
    /// The name for id i is shopMembers[i - 1], so id 1 takes the first entry; gears and icons both
    /// rely on this order.
    /// </summary>
    static readonly string[] shopMembers = { "아이네", "징버거", "릴파", "주르르", "고세구", "비챤", "우왁굳" };

    static void BuildShop()
    {
        AddPopups();
        var shop = Add<ShopBase>("Shop");
        // A single stone text is shared by all three managers.
        var stone = Add<TextMeshProUGUI>("StoneText", shop.transform);
        var resource = GameAssets.resource;

        // Ids 1 to 7 become SKIN_ID values, and each icon key is the enum name in lower case.
        var gears = ShopList<ShopItemGear>("Gears", shop, stone).Set("gears", Enumerable.Range(1, 7).Select(i => new ShopDataGear
        {
            id = (SKIN_ID)i, name = shopMembers[i - 1] + " 기어", price = 500, icon = resource.GetIcon("skin", ((SKIN_ID)i).ToString().ToLower()),
        }).ToArray());
        var hits = ShopList<ShopItemSE>("Hits", shop, stone).Set("hits", new[]
        {
            new ShopDataHit { id = HIT_ID.CLAP, name = "박수 타격음", price = 300, icon = resource.GetIcon("hit", "clap") },
            new ShopDataHit { id = HIT_ID.KICK, name = "킥 타격음", price = 300, icon = resource.GetIcon("hit", "kick") },
        });
        var icons = ShopList<ShopItemIcon>("Icons", shop, stone).Set("icons", Enumerable.Range(1, 7).Select(i => new ShopDataIcon
        {
            id = (ICON_ID)i, name = shopMembers[i - 1] + " 아이콘", price = 100, icon = resource.GetIcon("icon", ((ICON_ID)i).ToString().ToLower()),
        }).ToArray());

        // 처음 방문하면 안내 한 장, 넘길 때 효과음
        var tutorial = Add<StoryTutorial>("Tutorial", shop.transform);
        // The shop's tutorial has only this one page.
        var page = Pivot("TutorialPage", tutorial.transform).gameObject;
        var se = GameObject.CreatePrefab("TutorialSE");
        se.AddComponent<AudioSource>();
        tutorial.Set("panels", new[] { page }).Set("seEffectPrefab", se.AddComponent<SeEffect>());

        // The close event goes to OnCloseShop, and the close clip's end calls OnEndCloseShop.
        var close = new UnityEvent();
        close.AddListener(shop.OnCloseShop);
        // The three managers are laid out horizontally in the order gears, hits, icons, which is
        // the order left and right arrows move through.
        shop.Set("anim", OpenCloseClips(shop.gameObject, "CloseShop", nameof(ShopBase.OnEndCloseShop)))
            .Set("tutorial", tutorial)
            .Set("layout", MenuWindow.LAYOUT.Horizontal)
            .Set("buttons", new UIButton[] { gears, hits, icons })
            .Set("onClose", close);
    }

    static ShopManager ShopList<T>(string name, ShopBase shop, TMP_Text stone) where T : ShopItemRoot
    {
        // The prefab's object is named after T, and it is stored as ShopItemRoot so that any item
        // kind fits the manager's prefab field.
        ShopItemRoot prefab = GameObject.CreatePrefab(typeof(T).Name).AddComponent<T>();
        return Add<ShopManager>(name, shop.transform).Set("prefab", prefab).Set("stoneText", stone);
    }
}
