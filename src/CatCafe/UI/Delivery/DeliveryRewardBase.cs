/*
 * Carries one reward from a delivery mission as an Amount plus a payload. Each constructor sets
 * Amount and one payload field (a cat, a currency or a cat upgrade item) and leaves the others at
 * their defaults. GiftItemInstance is not set by any constructor and is assigned through its
 * setter.
 */
using CatCafe.Data;
using CatCafe.Enums;
using CatCafe.Instances;
using CatCafe.Managers;
using UnityEngine;

namespace CatCafe.UI.Delivery
{
    /// <summary>
    /// A base object that is used for having different reward forms when returning from a delivery mission
    /// </summary>
    public class DeliveryRewardBase
    {
        public ItemInfoInstance GiftItemInstance { get; set; }
        public CatInstance CatInstance;
        public int Amount;
        public Currency Currency;
        public CatUpgradeItemData CatUpgradeItem;

        public DeliveryRewardBase(CatInstance catInstance, int amount)
        {
            this.CatInstance = catInstance;
            this.Amount = amount;
        }

        public DeliveryRewardBase (Currency currency, int amount)
        {
            this.Currency = currency;
            this.Amount = amount;
        }

        public DeliveryRewardBase(CatUpgradeItemData catUpgradeItem, int amount)
        {
            this.CatUpgradeItem = catUpgradeItem;
            this.Amount = amount;
        }
    }
}
