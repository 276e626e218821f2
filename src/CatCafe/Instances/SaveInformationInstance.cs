/*
 * Serializable save metadata. A fresh object is marked valid and new, stamped with the current
 * SAVE_VERSION_SPEC, and has both other flags false.
 */
using System;
using UnityEngine;

namespace CatCafe.Instances
{
    [Serializable]
    public class SaveInformationInstance
    {
        public const long SAVE_VERSION_SPEC = 27;

        public bool ShouldResetStateOnLoad;
        public bool ShouldGiveWallCustomisations;
        public bool DataValid = true;
        public long SaveVersion = SAVE_VERSION_SPEC;
        public bool IsNewSave = true;
    }
}
