/*
 * ItemInstance recording a stored furniture item's quantity. The data constructor hands the item
 * data to the ItemInstance base.
 */
using System;
using CatCafe.Data;

namespace CatCafe.Instances {

    [Serializable]
    public class FurnitureStorageInstance : ItemInstance {
        public int Quantity;

        public FurnitureStorageInstance() {

        }

        public FurnitureStorageInstance(FurnitureItemData furnitureItemData) : base(furnitureItemData) {

        }
    }
}
