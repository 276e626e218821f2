/*
 * Serializable list-backed store of TimedShopPackInstance objects, reusing ItemInstanceProvider's
 * lookup logic.
 */
using System;

namespace CatCafe.Instances
{
    [Serializable]
    public class TimedShopPackProvider : ItemInstanceProvider<TimedShopPackInstance> {
        
    }
}
