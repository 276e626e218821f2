/*
 * Holds the player's saved balances, level, delivery and goal progress, notification flags and
 * shop state for Unity serialization. Unity cannot serialize the upgrade-item dictionary or the
 * DateTime field. So OnBeforeSerialize copies the dictionary into UpgradeItemsProxy and CurrentDay
 * into a binary long, and OnAfterDeserialize rebuilds both. ModifyCurrency and GetCurrency map
 * each Currency value to its field. ModifyItem and GetItemAmount treat a missing item as zero.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using CatCafe.Enums;
using CatCafe.Data;

namespace CatCafe.Instances
{
        [Serializable]
        public class InventoryInstance : ISerializationCallbackReceiver
        {
                public long SC;
                public long HC;
                public long Tokens;
                public long Hearts;
                public long KittenCurrency;
                public long XP;
                public int Level;
                public int NumDeliveries;

                public int DeliveryVersionNumber;

                // Daily reward, should get re-written each new day
                public DateTime CurrentDay;
                /// <summary>
                /// This is the serialized form of CurrentDay, written through DateTime.ToBinary
                /// before each save.
                /// </summary>
                [SerializeField]
                private long _currentDayProxy;

                public bool HCHasBeenBalancedToServer;

                public int LastHCTransaction;

                public bool firstTimeDeliverySetup = true;

                public List<string> BurntInDeliveryIDs = new List<string>();
                public List<string> NormalDeliveryIDs = new List<string>();

                public bool firstTimePlaying = true;
                public bool firstTimeGoalSetup = true;

                public List<string> BurntInGoalIDs = new List<string>();
                /// <summary>
                /// UpgradeItemsProxy is only the saved copy of UpgradeItemsDictionary and is
                /// replaced on each serialization, so direct edits to it are overwritten by the
                /// next save.
                /// </summary>
                public List<UpgradeItemProxy> UpgradeItemsProxy = new List<UpgradeItemProxy>();
                public Dictionary<string, long> UpgradeItemsDictionary = new Dictionary<string, long>();
                public List<string> DiscoveredItemIDs = new List<string>();

		public bool AllowFreeBasketNotifications = true;
		public bool AllowBasketNotifications = true;
		public bool AllowCustomerNotifications = true;

		public bool RatePromptAccepted;
		public int LastRatePromptProgress;

                // Game shop info.
                public int CurrentShopVersion;

                public int IAPTier = 1;

                public string LastTieredIAPID = String.Empty;

		public List<ShelfItemType> VisitedShelfItems = new List<ShelfItemType>();

                /// <summary>
                /// These are the starting values for a new inventory; Level begins at 1 and the
                /// other counters at zero.
                /// </summary>
                public InventoryInstance()
                {
                        SC = 100100100;
                        HC = 100100100;
                        Tokens = 0;
                        Hearts = 0;
                        KittenCurrency = 0;
                        XP = 0;
                        Level = 1;
                }

                /// <summary>
                /// Every listed ID is set to zero, overwriting any count already stored for it; IDs
                /// not in the list keep their counts.
                /// </summary>
                public void InitializeInventory(List<CatUpgradeItemData> itemDataList)
                {
                        foreach(CatUpgradeItemData itemData in itemDataList)
                        {
                                UpgradeItemsDictionary[itemData.ID] = 0;
                        }
                }

                /// <summary>
                /// A negative delta spends currency. No bounds are checked, so a balance can drop
                /// below zero, and a currency without a case is ignored.
                /// </summary>
                public void ModifyCurrency(Currency currency, long delta)
                {
                        switch(currency)
                        {
                                case Currency.HC:
                                        HC += delta;
                                        break;
                                case Currency.SC:
                                        SC += delta;
                                        break;
                                case Currency.Tokens:
                                        Tokens += delta;
                                        break;
                                case Currency.Hearts:
                                        Hearts += delta;
                                        break;
                                case Currency.KittenCurrency:
                                        KittenCurrency += delta;
                                        break;
                                case Currency.XP:
                                        XP += delta;
                                        break;
                                default:
                                        break;
                        }
                }

                /// <summary>
                /// Returns -1 for a currency that has no case here.
                /// </summary>
                public long GetCurrency(Currency currency)
                {
                        switch(currency)
                        {
                                case Currency.HC: return HC;
                                case Currency.SC: return SC;
                                case Currency.Tokens: return Tokens;
                                case Currency.Hearts: return Hearts;
                                case Currency.KittenCurrency: return KittenCurrency;
                                case Currency.XP: return XP;
                                default: return -1;
                        }
                }

                public long GetItemAmount(string id)
                {
                        long value = 0;
                        // TryGetValue leaves value at 0 when the ID is missing, so unknown items
                        // read as zero without being added to the dictionary.
                        UpgradeItemsDictionary.TryGetValue(id, out value);
                        return value;
                }

                public void ModifyItem(string id, long delta)
                {
                        // A missing ID is added at zero first; for example, ModifyItem("x", 3) on
                        // an empty inventory stores 3.
                        if (!UpgradeItemsDictionary.ContainsKey(id))
                        {
                                UpgradeItemsDictionary.Add(id, 0);
                        }

                        UpgradeItemsDictionary[id] += delta;
                }
                #region ISerializationCallbackReceiver implementation
                public void OnBeforeSerialize()
                {
                        // A fresh list on every save stops earlier entries from piling up in the
                        // proxy.
                        UpgradeItemsProxy = new List<UpgradeItemProxy>();

                        foreach (var kvp in UpgradeItemsDictionary)
                        {
                                UpgradeItemsProxy.Add(new UpgradeItemProxy(kvp.Key, kvp.Value));
                        }

                        // ToBinary keeps the DateTime's Kind together with its ticks, so
                        // FromBinary restores the same value.
                        _currentDayProxy = CurrentDay.ToBinary();
                }
                public void OnAfterDeserialize()
                {
                        // If the proxy holds duplicate IDs, the indexer keeps the last amount
                        // instead of throwing.
                        UpgradeItemsDictionary = new Dictionary<string, long>();

                        foreach (var proxy in UpgradeItemsProxy)
                        {
                                UpgradeItemsDictionary[proxy.id] = proxy.amount;
                        }

                        // A proxy of zero counts as never saved, and CurrentDay stays at its
                        // default.
                        if (_currentDayProxy != 0)
                        {
                               CurrentDay = DateTime.FromBinary(_currentDayProxy);
                        }
                        // Only DayOfYear is compared, not the year. For example, a saved day 64
                        // read on day 65 resets CurrentDay to DateTime.Today, which is midnight of
                        // the current date.
                        if (CurrentDay.DayOfYear != DateTime.Today.DayOfYear)
		                CurrentDay = System.DateTime.Today;
                        
                }
                #endregion
        }
}
