/*
 * Serializable occupation entry with a flag for localising its text.
 */
using System;

namespace CatCafe.Data
{
    [Serializable]
    public class OccupationData : ItemData
    {
        public string Occupation;
        public bool ShouldLocalise;
    }
}
