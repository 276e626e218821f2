/*
 * ItemInstance for an expansion area, adding only a serializable unlocked flag that starts false.
 */
using CatCafe.Data;
using System;

namespace CatCafe.Instances {

    [Serializable]
    public class ExpansionAreaInstance : ItemInstance {
        public bool IsUnlocked;

        public ExpansionAreaInstance() {

        }
    }
}
