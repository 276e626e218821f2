/*
 * ItemInstance that also keeps the last news story time, saving that DateTime as a long proxy.
 * Both callbacks run the base ItemInstance step first, then convert with ToBinary or FromBinary.
 */
using System;
using UnityEngine;

namespace CatCafe.Instances {

    [Serializable]
    public class NewsTrackerInstance : ItemInstance, ISerializationCallbackReceiver {
        
        [NonSerialized]
        public DateTime LastNewsStoryDateTime;
        public long LastNewsStoryDateTimeProxy;

        public override void OnAfterDeserialize()
        {
            base.OnAfterDeserialize();
            LastNewsStoryDateTime = DateTime.FromBinary(LastNewsStoryDateTimeProxy);
        }

        public override void OnBeforeSerialize()
        {
            base.OnBeforeSerialize();
            LastNewsStoryDateTimeProxy = LastNewsStoryDateTime.ToBinary();
        }
    }
}
