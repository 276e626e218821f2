/*
 * Serializable ItemData row giving, for each player level, the XP required and the maximum number
 * of customers.
 */
using UnityEngine;

namespace CatCafe.Data
{
    [System.Serializable]
    public class PlayerLevelData : ItemData
    {
        public int Level;

        public long XPRequired;

        public int MaxCustomers;
    }
}
