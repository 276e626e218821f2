/*
 * Serializable holder for a single long level value.
 */
using CatCafe.Enums;
using System;
using UnityEngine;

namespace CatCafe.Data
{
    [Serializable]
    public class CatCafePublicData
    {
        public long level;
    }
} // namespace CatCafe.Data
