using System;

namespace CatCafe.Instances
{
    /// <summary>
    /// A kitten released from the kitten box during the kitten event.
    /// </summary>
    [Serializable]
    public class KittenInstance : ItemInstance
    {
        /// <summary>
        /// Set while a customer holds the kitten; runtime only.
        /// </summary>
        [NonSerialized]
        public bool IsInCustomerInteraction;

        public KittenInstance() : base() { }
    }
}
