/*
 * Serializable list-backed store of KittenInstance objects, reusing ItemInstanceProvider's lookup
 * logic.
 */
using System;

namespace CatCafe.Instances {

    [Serializable]
    public class KittenProvider : ItemInstanceProvider<KittenInstance> {


    }
}
