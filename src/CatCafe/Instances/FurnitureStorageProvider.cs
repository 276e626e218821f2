/*
 * Serializable list-backed store of FurnitureStorageInstance objects, reusing
 * ItemInstanceProvider's lookup logic.
 */
using System;

namespace CatCafe.Instances
{
    [Serializable]
    public class FurnitureStorageProvider : ItemInstanceProvider<FurnitureStorageInstance> {

    }
}
