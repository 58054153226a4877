/*
 * Presents gear, hit sounds and icons as one list and handles a purchase on submit. TryBuy's
 * result chooses between a warning popup and a confirmation popup. BuyItem runs only after the
 * player agrees.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using Lordetra.Shop;

/// <summary>
/// 상점 목록 : 위아래로 아이템 선택, 확인으로 구매
/// </summary>
public class ShopManager : UpdownSoloButton<ShopItemRoot, ShopData>
{
    [Header("Shop")]
    [SerializeField] private ShopDataGear[] gears;
    [SerializeField] private ShopDataHit[] hits;
    [SerializeField] private ShopDataIcon[] icons;

    [SerializeField] private TMP_Text stoneText;

    public override ShopData[] GetDatas()
    {
        // Order is gears, then hits, then icons, which sets the order of items in the list.
        return gears.Concat<ShopData>(hits).Concat(icons).ToArray();
    }

    public override void Init()
    {
        base.Init();

        // Formats with thousands separators, e.g. 12345 shows as "12,345".
        stoneText.text = BundlePackage.archivement.GamramStone.ToString("#,##0");
    }

    public override void OnSubmit()
    {
        base.OnSubmit();

        var data = current.shopData;
        switch (data.TryBuy())
        {
            case SHOP_SESULT.HaveItem:
                SystemPopup.Instance.Show("이미 보유한 아이템입니다.");
                break;

            case SHOP_SESULT.NotEnoutgh:
                SystemPopup.Instance.Show("감람석이 부족합니다.");
                break;

            case SHOP_SESULT.Success:
                // The shop stays locked while the confirmation popup is open and is unlocked in
                // the callback for either answer.
                ShopBase.Instance.SwitchLock(true);
                Popup.Instance.Show($"<size=120%>{data.name}</size>\n감람석 {data.price:#,##0}개로 구매할까요?", "예", "아니오", index =>
                {
                    // Index 0 is the first button, "예". Only then is the item bought and the
                    // panels and stone count refreshed.
                    if (index == 0)
                    {
                        data.BuyItem();
                        OnUpdatePanels();
                        stoneText.text = BundlePackage.archivement.GamramStone.ToString("#,##0");
                    }

                    ShopBase.Instance.SwitchLock(false);
                });
                break;
        }
    }
}
