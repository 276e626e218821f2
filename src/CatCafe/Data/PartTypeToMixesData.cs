/*
 * Serializable row pairing a part type with arrays of slot and attachment values.
 */
using System;
using UnityEngine;

namespace CatCafe.Data
{
    [Serializable]
    public class PartTypeToMixesData : ItemData
    {
        public string PartType;
        public string[] SlotValues;
        public string[] AttachmentValues;
    }
}
