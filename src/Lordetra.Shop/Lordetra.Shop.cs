/*
 * Shop entries for three kinds of items that cost stones. TryBuy only reports whether a purchase
 * may proceed, checking ownership before the stone balance, so an owned item gives HaveItem even
 * when stones are short. BuyItem does no checks of its own: it spends the price through
 * BundlePackage.archivement, then grants the id through BundlePackage.user, so only a Success from
 * TryBuy shows the purchase can go through. The three subclasses differ only in the id type passed
 * to IsHaveItem and BuyItem.
 */
using System;
using UnityEngine;

namespace Lordetra.Shop
{
    public enum SHOP_SESULT
    {
        /// <summary>
        /// None sits at -1, so Success starts at 0.
        /// </summary>
        None = -1,
        Success,
        NotEnoutgh,
        HaveItem,
    }

    [Serializable]
    public abstract class ShopData
    {
        public string name;
        public Sprite icon;
        public int price;

        public abstract SHOP_SESULT TryBuy();

        public abstract void BuyItem();
    }

    [Serializable]
    public class ShopDataGear : ShopData
    {
        public SKIN_ID id;

        public override void BuyItem()
        {
            // Stones are spent before the item is granted.
            BundlePackage.archivement.UseStone(this.price);
            BundlePackage.user.BuyItem(this.id, true);
        }

        public override SHOP_SESULT TryBuy()
        {
            if (BundlePackage.user.IsHaveItem(this.id))
                return SHOP_SESULT.HaveItem;

            if (!BundlePackage.archivement.isEnoughStone(price))
                return SHOP_SESULT.NotEnoutgh;

            return SHOP_SESULT.Success;
        }
    }

    [Serializable]
    public class ShopDataHit : ShopData
    {
        public HIT_ID id;

        public override void BuyItem()
        {
            BundlePackage.archivement.UseStone(this.price);
            BundlePackage.user.BuyItem(this.id, true);
        }

        public override SHOP_SESULT TryBuy()
        {
            if (BundlePackage.user.IsHaveItem(this.id))
                return SHOP_SESULT.HaveItem;

            if (!BundlePackage.archivement.isEnoughStone(price))
                return SHOP_SESULT.NotEnoutgh;

            return SHOP_SESULT.Success;
        }
    }

    [Serializable]
    public class ShopDataIcon : ShopData
    {
        public ICON_ID id;

        public override void BuyItem()
        {
            BundlePackage.archivement.UseStone(this.price);
            BundlePackage.user.BuyItem(this.id, true);
        }

        public override SHOP_SESULT TryBuy()
        {
            if (BundlePackage.user.IsHaveItem(this.id))
                return SHOP_SESULT.HaveItem;

            if (!BundlePackage.archivement.isEnoughStone(price))
                return SHOP_SESULT.NotEnoutgh;

            return SHOP_SESULT.Success;
        }
    }
}
