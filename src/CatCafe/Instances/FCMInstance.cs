/*
 * Serializable state with an active flag, a renewal day count and three timestamps. Each DateTime
 * is NonSerialized and mirrored in a long proxy. OnBeforeSerialize packs every DateTime with
 * ToBinary, and OnAfterDeserialize rebuilds each one from its proxy with FromBinary. Game code
 * should read the DateTime fields: the proxies are only current right after a save or load, and a
 * new timestamp needs a field, a proxy and a line in each callback.
 */
using System;
using UnityEngine;

namespace CatCafe.Instances {

    [Serializable]
    public class FCMInstance : ISerializationCallbackReceiver {

        public bool FCMActive;
        public long DaysRenewedFor;
        [NonSerialized]
        public DateTime LastRenewalDate;
        public long LastRenewalDateProxy;
        [NonSerialized]
        public DateTime LastBonusCurrencyClaimedDate;
        public long LastBonusCurrencyClaimedDateProxy;
        [NonSerialized]
        public DateTime RenewalCountdownStartTime;
        public long RenewalCountdownStartTimeProxy;

        public void OnAfterDeserialize()
        {
            LastRenewalDate = DateTime.FromBinary(LastRenewalDateProxy);
            LastBonusCurrencyClaimedDate = DateTime.FromBinary(LastBonusCurrencyClaimedDateProxy);
            RenewalCountdownStartTime = DateTime.FromBinary(RenewalCountdownStartTimeProxy);
        }

        public void OnBeforeSerialize()
        {
            LastRenewalDateProxy = LastRenewalDate.ToBinary();
            LastBonusCurrencyClaimedDateProxy = LastBonusCurrencyClaimedDate.ToBinary();
            RenewalCountdownStartTimeProxy = RenewalCountdownStartTime.ToBinary();
        }
    }
}
