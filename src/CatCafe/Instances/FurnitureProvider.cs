/*
 * Serializable list-backed store of FurnitureInstance objects, reusing ItemInstanceProvider's
 * lookup logic.
 */
using System;

namespace CatCafe.Instances {

    [Serializable]
    public class FurnitureProvider : ItemInstanceProvider<FurnitureInstance> {

    }
}
