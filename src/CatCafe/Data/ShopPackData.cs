/*
 * Serializable shop product: its price and SKU, with discount variants, its pack type, level
 * bounds, its tier and the IDs of its contents. Derived properties turn Duration into a TimeSpan
 * and report whether the pack is an in-app purchase or a composite. A non-serialized list of
 * ItemInfoInstance objects is cached here, and callers fill it through the ContentList setter.
 * GetPrice and GetSku take the same discount flag, so a caller that passes one value to both gets
 * a price and a SKU that match.
 */
using System;
using System.Collections.Generic;
using CatCafe.Enums;
using CatCafe.Instances;
using UnityEngine;

namespace CatCafe.Data
{
    /// <summary>
    /// A data structure representation a CatCafe Shop product.
    /// </summary>
    [System.Serializable]
    public class ShopPackData : ItemData
    {
        public string Title;

        public string Description;

        public string ImagePath;

        public  string SKU;

        public string DiscountSKU;

        public SKUType SKUType;

        public float Price;

        public float DiscountPrice;

        public Currency PriceCurrency;

        public bool IsFCMOnly;

        public int Order;

        /// <summary>
        /// Counted in seconds, as OfferDuration shows.
        /// </summary>
        public long Duration;

        /// <summary>
        /// Gets the offer duration
        /// </summary>
        public TimeSpan OfferDuration
        {
            // For example, a Duration of 86400 gives a TimeSpan of one day.
            get { return TimeSpan.FromSeconds(Duration); }
        }

        public ShopPackType PackType;

        public bool Active;

        public bool IsComposite
        {
            // A pack is composite when it has its own image path or more than one content ID.
            // Contents is read only when ImagePath is null or empty, and in that case a null
            // Contents throws.
            get { return !string.IsNullOrEmpty(ImagePath) || Contents.Count > 1; }
        }

        public bool IsIAP 
        {
            // Any non-empty SKU counts as an in-app purchase, whatever SKUType holds.
            get { return !string.IsNullOrEmpty(SKU); }
        }

        public bool HighlightCard;

        public float MinLevel;

        public float MaxLevel;

        public string AdjustToken;

        public int Tier;

        public List<string> Contents;

        /// <summary>
        /// Marked NonSerialized, so the cache is never saved with the pack and starts out null
        /// after deserialization.
        /// </summary>
        [NonSerialized]
        private List<ItemInfoInstance> _cachedInstanceList;

        /// <summary>
        /// Gets items that are contained in this shop item
        /// </summary>
        public List<ItemInfoInstance> ContentList
        {
            get
            {
                // The getter never builds the list from Contents. It returns the cached list if
                // one was set, and null otherwise.
                if (_cachedInstanceList != null)
                {
                    return _cachedInstanceList;
                }

                return null;
            }
            set
            {
                _cachedInstanceList = value;
            }
        }

        public float GetPrice(bool useDiscount)
        {
            // Use the same useDiscount value as GetSku so the price matches the SKU that is
            // charged.
            return useDiscount ? DiscountPrice : Price;
        }

        public string GetSku(bool useDiscount)
        {
            return useDiscount ? DiscountSKU : SKU;
        }
    }
}
