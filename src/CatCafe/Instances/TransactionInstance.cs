/*
 * Records one signed currency change with its time and can create the opposite transaction that
 * undoes it. The time is a DateTime at runtime and is mirrored into a long for Unity serialization
 * through the callback interface.
 */
using System;
using CatCafe.Enums;

namespace CatCafe.Instances
{
    [Serializable]
    public class TransactionInstance : UnityEngine.ISerializationCallbackReceiver
    {
        [NonSerialized]
        public DateTime TransactionTime;
        public long TransactionTimeProxy;

        public int TransactionID;
        public Currency Currency;
        public long Delta;
        public bool IsFakeTransaction;
        public string Description;

        public TransactionInstance(Currency currency, long delta, DateTime time)
        {
            TransactionTime = time;
            // The ID is the hash of the time, so two transactions made at the same instant get the
            // same ID.
            TransactionID = TransactionTime.GetHashCode();
            Currency = currency;
            Delta = delta;
        }

        public TransactionInstance GetRollbackTransaction()
        {
            // The rollback negates Delta, turning +50 into -50, and is stamped one tick later so
            // it orders after the original.
            TransactionInstance rollBackTransaction = new TransactionInstance(Currency,
                                                                              -Delta,
                                                                              TransactionTime + TimeSpan.FromTicks(1));
            return rollBackTransaction;
        }

        public void OnAfterDeserialize()
        {
            TransactionTime = DateTime.FromBinary(TransactionTimeProxy);
        }

        public void OnBeforeSerialize()
        {
            TransactionTimeProxy = TransactionTime.ToBinary();
        }

        public override string ToString()
        {
            // Negative deltas already print their minus sign, so only zero or positive ones get
            // "+", giving "+50 SC" or "-50 SC".
            string posSign = Delta < 0 ? string.Empty : "+";

            return string.Format("{0} [{1}]: {2}{3} {4}",
                                 TransactionID,
                                 TransactionTime.ToLongTimeString(),
                                 posSign,
                                 Delta,
                                 Currency.ToString());
        }
    }
}
