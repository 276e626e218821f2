/*
 * Serializable list-backed store of CatInstance objects, reusing ItemInstanceProvider's lookup
 * logic.
 */
using System;

namespace CatCafe.Instances {

    [Serializable]
    public class CatProvider : ItemInstanceProvider<CatInstance> {
        
    }
}
