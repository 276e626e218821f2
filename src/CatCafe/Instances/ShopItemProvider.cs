/*
 * Serializable list-backed store of ShopItemInstance objects, reusing ItemInstanceProvider's
 * lookup logic.
 */
using System;

namespace CatCafe.Instances {

    [Serializable]
    public class ShopItemProvider : ItemInstanceProvider<ShopItemInstance> {
        
    }
}
