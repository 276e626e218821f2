/*
 * Records the outcome of one transaction: the transaction itself, its value before and after, and
 * whether it succeeded.
 */
namespace CatCafe.Instances
{
    [System.Serializable]
    public class TransactionReceiptInstance
    {
        public TransactionInstance TransactionInstance;
        public TransactionFeedbackInstance TransactionFeedbackInstance;
        public long OriginalValue;
        public long NewValue;
        public bool TransactionSuccessful;
        public int BarFills;

        public TransactionReceiptInstance(TransactionInstance transactionInstance, long originalValue, long newValue, bool success)
        {
            TransactionInstance = transactionInstance;
            OriginalValue = originalValue;
            NewValue = newValue;
            TransactionSuccessful = success;
        }

        public override string ToString()
        {
            string result = TransactionSuccessful ? "success" : "failure";
            // For example, a successful receipt with values 100 and 80 ends in ": success (100 ->
            // 80)".
            return string.Format("{0}: {1} ({2} -> {3})", TransactionInstance, result, OriginalValue, NewValue);
        }
    }
}
