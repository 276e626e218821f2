/*
 * Serializable list-backed store of VIPCustomerInstance objects, reusing ItemInstanceProvider's
 * lookup logic.
 */
using System;

namespace CatCafe.Instances
{
    [Serializable]
    public class VIPCustomerProvider : ItemInstanceProvider<VIPCustomerInstance>
    {
    }
}
