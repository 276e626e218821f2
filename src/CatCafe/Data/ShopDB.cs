/*
 * Serializable shop layout data: each section has a ShopPackType and a display order and lists its
 * packs by ID, each with its own display order, while ShopPackOrderData ties an item to a pack
 * type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CatCafe.Enums;

namespace CatCafe.Data
{

    [System.Serializable]
    public class ShopPackListingData
    {
        public string ID;
        public int DisplayOrder;
    }

    [System.Serializable]
    public class ShopPackOrderData : ItemData
    {
        public ShopPackType ShopPackType;
    }

    [System.Serializable]
    public class ShopSectionData : ItemData
    {
        public ShopPackType ShopPackType;
        public int DisplayOrder;
        public List<ShopPackListingData> ShopPacks;

        public int GetPackDisplayOrderByID(string ID)
        {
            // The first listing with a matching ID supplies the order, and an unknown ID gives -1.
            // ShopPacks must not be null, or FirstOrDefault throws ArgumentNullException.
            var pack = ShopPacks.FirstOrDefault(p => p.ID == ID);
            return pack != null ? pack.DisplayOrder : -1;
        }
    }
}
