/*
 * Holds two public callback delegates that other code invokes to report currency receipts and the
 * end of new-delivery feedback.
 */
using CatCafe.Enums;
using CatCafe.Instances;
using UnityEngine;
using Zenject;

namespace CatCafe.Managers
{
    public class CurrencyFeedbackManager
    {
        public delegate void OnCurrencyFeedbackHandler(TransactionReceiptInstance receipt);      

        public OnCurrencyFeedbackHandler OnCurrencyFeedback;

        public delegate void OnNewDeliveryFeedbackCompleteHandler();
        public OnNewDeliveryFeedbackCompleteHandler OnNewDeliveryFeedbackComplete;

     

        /// <summary>
        /// Zenject calls this after construction, and adding an empty handler to each delegate
        /// leaves them non-null, so callers can invoke them without a null check even when nothing
        /// else has subscribed.
        /// </summary>
        [Inject]
        private void Initialise()
        {
            OnCurrencyFeedback += HandleCurrencyFeedbackEmpty;
            OnNewDeliveryFeedbackComplete += HandleNewDeliveryFeedbackCompleteEmpty;
        }

        /// <summary>
        /// Default events for the handlers
        /// </summary>

        private void HandleCurrencyFeedbackEmpty(TransactionReceiptInstance receipt) { }

        private void HandleNewDeliveryFeedbackCompleteEmpty() { }

      
    }

}
