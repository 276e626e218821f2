/*
 * Serializable list-backed store of ExpansionAreaInstance objects, reusing ItemInstanceProvider's
 * lookup logic.
 */
using System;

namespace CatCafe.Instances {

    [Serializable]
    public class ExpansionAreaInstanceProvider : ItemInstanceProvider<ExpansionAreaInstance> {
        
    }
}
