/*
 * Serializable pair of an item ID and an amount, which the debug command for granting items passes
 * in a list to InventoryManager.ModifyItems.
 */
using CatCafe.Enums;

namespace CatCafe.Data
{

	[System.Serializable]
    public class UpgradeItemProxy
    {
        public string id;

        public long amount;
    
        public UpgradeItemProxy(string id, long amount)
        {
            this.id = id;
            this.amount = amount;
        }
    }
}
