/*
 * Serializable ItemData for one minigame type: last trigger time, minimum player level, cadence
 * and flags; Enabled starts true.
 */
using System;
using CatCafe.Data;
using CatCafe.Enums;

namespace CatCafe.Minigames
{
    [Serializable]
    public class MinigameSettings : ItemData
    {
        public MinigameType Type;
        public DateTime TimeLastTriggered;
        public float MinPlayerLevel;
        public float Cadence;
        public bool Enabled = true;
        public bool PlayerMeetsLevelRequirement = false;
    }
}
