/*
 * Serializable record of a collectible tied to a customer and a cat. It holds the currency and
 * amounts, the customer components, names, the table to sit on, an offset on that table, and
 * sorting data. Unity's serializer does not store TimeSpan, so _timeTaken is marked NonSerialized
 * and copied as seconds through _timeTakenProxy by the serialization callbacks. The main
 * constructor sets the shared fields. Two others chain to it and add either a reward string or a
 * currency.
 */
using UnityEngine;
using System.Collections.Generic;
using CatCafe.Enums;
using CatCafe.Data;
using System;
using CatCafe.Animators;
using CatCafe.Managers;
using CatCafe.Behaviours;
using CatCafe.UI;

namespace CatCafe.Instances
{
    [Serializable]
    public class CollectibleInstance : ItemInstance
    {
        public Currency Currency;
        public long CurrencyAmount;
        public long BonusAmount;

        public List<CustomerComponentInstance> CustomerComponents;

        public string CatID;
        public string CustomerName;
        public bool ShouldDisplayBonusRibbon;

        /// <summary>
        /// This value lives only in memory and is rebuilt from _timeTakenProxy after loading.
        /// </summary>
        [NonSerialized]
        public TimeSpan _timeTaken;

        /// <summary>
        /// The saved form of _timeTaken in seconds. For example, 1 min 30 s is stored as 90.0.
        /// </summary>
        public double _timeTakenProxy;

        public string TableToSitOnID;
        public string SortingLayer;
        public int SortingOrder;

        /// <summary>
        /// Defaults to empty so Reward is never null when a constructor other than the reward one
        /// is used.
        /// </summary>
        public string Reward = string.Empty;
        public bool FreshThisSession = true;

        public float offsetOnTableX;
        public float offsetOnTableY;

        public bool NoTable;

        public bool IsFake;

        #region Constructors

        public CollectibleInstance() : base() { }

        public CollectibleInstance(long currencyAmount, List<CustomerComponentInstance> customerComponents, string catID, string customerName, TimeSpan timeTaken, bool displayBonusRibbon = false)
        {
            CurrencyAmount = currencyAmount;
            CustomerComponents = customerComponents;
            CatID = catID;
            CustomerName = customerName;
            // The bonus always starts at zero. Any bonus has to be set after construction.
            BonusAmount = 0;
            ItemID = "-";
            _timeTaken = timeTaken;
            ShouldDisplayBonusRibbon = displayBonusRibbon;
        }

        /// <summary>
        /// The chained constructor runs first, then the reward is added on top.
        /// </summary>
        public CollectibleInstance(string reward, long currencyAmount, List<CustomerComponentInstance> customerComponents, string catID, string customerName, TimeSpan timeTaken, bool displayBonusRibbon = false) : this(currencyAmount, customerComponents, catID, customerName, timeTaken, displayBonusRibbon)
        {
            Reward = reward;
        }

        public CollectibleInstance(Currency currency, long currencyAmount, List<CustomerComponentInstance> customerComponents, string catID, string customerName, TimeSpan timeTaken, bool displayBonusRibbon = false) : this(currencyAmount, customerComponents, catID, customerName, timeTaken, displayBonusRibbon)
        {
            Currency = currency;
        }

        #endregion

        #region Deserialization and Serialization

        public override void OnAfterDeserialize()
        {
            base.OnAfterDeserialize();

            // This rebuilds the TimeSpan from seconds. For example, 90.0 becomes 1 min 30 s.
            _timeTaken = TimeSpan.FromSeconds(_timeTakenProxy);
        }

        public override void OnBeforeSerialize()
        {
            base.OnBeforeSerialize();

            // This copies the TimeSpan into the serialized proxy just before saving.
            _timeTakenProxy = _timeTaken.TotalSeconds;
        }
        #endregion
    }
}
