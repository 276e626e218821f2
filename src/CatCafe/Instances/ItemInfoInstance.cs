/*
 * Serializable summary of one item or currency amount: an item type and ID, a currency and a
 * quantity. Each constructor fills only the fields that fit its case, and any field it skips keeps
 * its default value.
 */
using System;
using CatCafe.Enums;

namespace CatCafe.Instances
{
    /// <summary>
    /// Represents a summarized item, used for display in UI
    /// </summary>
    [Serializable]
    public class ItemInfoInstance
    {
        public ItemType ItemType;

        public string ItemID;

        public Currency Currency;

        public int Quantity;

        public ItemInfoInstance(ItemType itemType, string itemId, Currency currency, int quantity)
        {
            ItemType = itemType;
            ItemID = itemId;
            Currency = currency;
            Quantity = quantity;
        }

        /// <summary>
        /// Currency is not set here and keeps its enum default, so this overload suits non-currency
        /// items only.
        /// </summary>
        public ItemInfoInstance(ItemType itemType, string itemId, int quantity)
        {
            ItemType = itemType;
            ItemID = itemId;
            Quantity = quantity;
        }

        /// <summary>
        /// ItemType is fixed to GenericCurrency and ItemID stays null, so readers should identify
        /// the amount by Currency.
        /// </summary>
        public ItemInfoInstance(Currency currency, int quantity)
        {
            ItemType = ItemType.GenericCurrency;
            Currency = currency;
            Quantity = quantity;
        }

        /// <summary>
        /// Leaves every field at its default: a null ID, default enums and a quantity of zero.
        /// </summary>
        public ItemInfoInstance()
        {
        }
    }
}
