/*
 * Serializable list-backed store of KittenInteractionInstance objects, reusing
 * ItemInstanceProvider's lookup logic.
 */
using System;

namespace CatCafe.Instances
{
    [Serializable]
    public class KittenInteractionsProvider : ItemInstanceProvider<KittenInteractionInstance>
    {
    }
}
