/*
 * Serializable feedback data with a wait flag and an origin point. The Vector2 origin is
 * NonSerialized and saved as separate X and Y floats, copied out before serialization and back
 * into a new Vector2 afterwards.
 */
using System;
using UnityEngine;

namespace CatCafe.Instances
{
    [Serializable]
    public class TransactionFeedbackInstance : ISerializationCallbackReceiver {

        [NonSerialized]
        public Vector2 Origin;
        public float PositionX;
        public float PositionY;
        public bool WaitForFeedback;
        
        /// <summary>
        /// This constructor leaves Origin at zero, and the other constructor leaves WaitForFeedback
        /// false.
        /// </summary>
        public TransactionFeedbackInstance(bool showFeedback) {
            WaitForFeedback = showFeedback;
        }

        public TransactionFeedbackInstance(Vector2 origin) {
            Origin = origin;
        }

        public void OnAfterDeserialize() {
            Origin = new Vector2(PositionX, PositionY);
        }

        public void OnBeforeSerialize() {
            PositionX = Origin.x;
            PositionY = Origin.y;
        }

    }
}
