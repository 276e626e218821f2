/*
 * Serializable list-backed store of CustomerInstance objects, reusing ItemInstanceProvider's
 * lookup logic.
 */
using System;

namespace CatCafe.Instances {

    [Serializable]
    public class CustomerProvider : ItemInstanceProvider<CustomerInstance> {

    }
}
