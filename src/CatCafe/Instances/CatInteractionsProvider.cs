/*
 * Serializable list-backed store of CatInteractionInstance objects, reusing ItemInstanceProvider's
 * lookup logic.
 */
using System;

namespace CatCafe.Instances
{
    [Serializable]
    public class CatInteractionsProvider : ItemInstanceProvider<CatInteractionInstance>
    {
    }
}
