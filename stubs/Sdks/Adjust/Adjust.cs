// Stand-in for the Adjust SDK (com.adjust.sdk Adjust, AdjustEvent): tracked events are logged, nothing is sent.
using UnityEngine;

namespace com.adjust.sdk
{
    public class AdjustEvent
    {
        internal readonly string EventToken;
        internal double? Revenue;
        internal string Currency;

        public AdjustEvent(string eventToken)
        {
            EventToken = eventToken;
        }

        public void setRevenue(double amount, string currency)
        {
            Revenue = amount;
            Currency = currency;
        }
    }

    public static class Adjust
    {
        public static void trackEvent(AdjustEvent adjustEvent)
        {
            Debug.Log("Adjust: trackEvent " + adjustEvent.EventToken + " revenue " + adjustEvent.Revenue + " " + adjustEvent.Currency);
        }
    }
}
