/*
 * ItemInstance for a timed shop pack with its pack ID, purchase count and creation day. DayCreated
 * has a private setter, so only the constructor sets it or the load callback rebuilds it from
 * _dayCreatedProxy. The proxy is refreshed with ToBinary before serialization, after the base
 * ItemInstance step.
 */
using System;

namespace CatCafe.Instances
{
    [Serializable]
    public class TimedShopPackInstance : ItemInstance
    {
        public string ShopPackID;
        public int AmountPurchased;
        public long _dayCreatedProxy;

        public DateTime DayCreated { get; private set; }

        public TimedShopPackInstance() {

        }

        public TimedShopPackInstance(string shopPackID, DateTime dayCreated)
        {
            ShopPackID = shopPackID;
            DayCreated = dayCreated;
        }

        public override void OnBeforeSerialize() {
            base.OnBeforeSerialize();
            _dayCreatedProxy = DayCreated.ToBinary();
        }

        public override void OnAfterDeserialize() {
            base.OnAfterDeserialize();
            DayCreated = DateTime.FromBinary(_dayCreatedProxy);
        }
    }
}
