/*
 * Wraps an item as a shop entry, either built from cat-upgrade or furniture data or taken as an
 * existing ShopPackData for deliveries. The first two constructors build a one-item ShopPackData.
 * The ShopPackData property prefers that constructed pack and otherwise casts the base item's
 * Data. Unity's serializer does not handle DateTime, so the creation day is copied into a long
 * before serializing and restored after deserializing.
 */
using System;
using System.Collections.Generic;
using CatCafe.Data;
using CatCafe.Enums;

namespace CatCafe.Instances
{
    [Serializable]
    public class ShopItemInstance : ItemInstance
    {

        public ShopPackData ConstructedData;

        [NonSerialized]
        public DateTime DayCreated;
        /// <summary>
        /// Holds DayCreated as its ToBinary value, which keeps the DateTimeKind. It is current only
        /// after OnBeforeSerialize has run.
        /// </summary>
        public long _dayCreatedProxy;

        #region Constructors

        /// <summary>
        /// Leaves ConstructedData unset, so ShopPackData falls back to the base item's Data.
        /// </summary>
        public ShopItemInstance()
        {
            // default
        }

        public ShopItemInstance(CatUpgradeItemData catItemData, DateTime day)
            : base(catItemData)
        {
            ItemID = catItemData.ID;

            ConstructedData = new ShopPackData();
            ConstructedData.ID = catItemData.ID;
            ConstructedData.Title = catItemData.Name;
            ConstructedData.Description = catItemData.Description;
            // Cat upgrades are priced at SalePrice in SC, while furniture below is priced at Cost
            // in Tokens.
            ConstructedData.Price = catItemData.SalePrice;
            ConstructedData.PriceCurrency = Currency.SC;
            ConstructedData.PackType = ShopPackType.Item;
            ConstructedData.ContentList = new List<ItemInfoInstance>();
            // ContentList gets one ItemInfoInstance for this ID and Contents the same ID as a
            // string, so both list forms describe the same single item.
            ConstructedData.ContentList.Add(new ItemInfoInstance(ItemType.CatUpgradeItem, catItemData.ID, 1));
            ConstructedData.Contents = new List<string>();
            ConstructedData.Contents.Add(ItemID);
            ConstructedData.Order = 0;
            ConstructedData.Tier = -1;

            DayCreated = day;
        }

        public ShopItemInstance(FurnitureItemData furnitureItemData, DateTime day)
            : base(furnitureItemData)
        {
            ItemID = furnitureItemData.ID;

            ConstructedData = new ShopPackData();
            ConstructedData.ID = furnitureItemData.ID;
            ConstructedData.Title = furnitureItemData.Name;
            ConstructedData.Description = furnitureItemData.Description;
            ConstructedData.Price = furnitureItemData.Cost;
            ConstructedData.PackType = ShopPackType.Customisation;
            ConstructedData.PriceCurrency = Currency.Tokens;
            ConstructedData.ContentList = new List<ItemInfoInstance>();
            ConstructedData.ContentList.Add(new ItemInfoInstance(ItemType.Furniture, furnitureItemData.ID, 1));
            ConstructedData.Contents = new List<string>();
            ConstructedData.Contents.Add(ItemID);
            ConstructedData.Order = 0;
            ConstructedData.Tier = -1;
            // Only furniture copies IsFCMOnly; cat-upgrade packs keep the default.
            ConstructedData.IsFCMOnly = furnitureItemData.IsFCMCustomisation;

            DayCreated = day;
        }

        // for delivery: shop pack to shop item instance
        public ShopItemInstance(ShopPackData shopPackData, DateTime day, bool deliveryMode)
            : base(shopPackData)
        {
            ItemID = shopPackData.ID;

            // The pack is held by reference, so later changes to the passed ShopPackData show
            // here. The deliveryMode argument is not read.
            ConstructedData = shopPackData;

            DayCreated = day;
        }

        #endregion

        public ShopPackData ShopPackData
        {
            get
            {
                // An empty ID counts as not constructed, so an empty ConstructedData left by
                // deserialization still falls back to Data.
                if (ConstructedData != null && !string.IsNullOrEmpty(ConstructedData.ID))
                {
                    return ConstructedData;
                }
                return this.Data as ShopPackData;
            }
        }

        public bool IsConstructedData
        {
            get
            {
                return (ConstructedData != null && !string.IsNullOrEmpty(ConstructedData.ID));
            }
        }

        /// <summary>
        /// Reads from whichever pack ShopPackData resolves to. If that property returns null, these
        /// calls throw NullReferenceException.
        /// </summary>
        public float GetPrice(bool useDiscount)
        {
            return useDiscount ? ShopPackData.DiscountPrice : ShopPackData.Price;
        }

        public string GetSku(bool useDiscount)
        {
            return useDiscount ? ShopPackData.DiscountSKU : ShopPackData.SKU;
        }

        public override void OnBeforeSerialize()
        {
            // The proxy is refreshed before base serialization so the stored long matches the
            // current DayCreated.
            _dayCreatedProxy = DayCreated.ToBinary();
            base.OnBeforeSerialize();
        }

        public override void OnAfterDeserialize()
        {
            // Rebuilds DayCreated from the proxy so the runtime value matches what was saved.
            DayCreated = DateTime.FromBinary(_dayCreatedProxy);
            base.OnAfterDeserialize();
        }
    }
}
