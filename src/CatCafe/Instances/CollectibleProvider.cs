/*
 * Serializable list-backed store of CollectibleInstance objects, reusing ItemInstanceProvider's
 * lookup logic.
 */
using System;

namespace CatCafe.Instances {

    [Serializable]
    public class CollectibleProvider : ItemInstanceProvider<CollectibleInstance> {

    }
}
