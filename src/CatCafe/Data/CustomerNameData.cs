/*
 * Serializable item carrying a single customer name string.
 */
using CatCafe.Enums;
using System;
using UnityEngine;

namespace CatCafe.Data
{
    [Serializable]
    public class CustomerNameData : ItemData
    {
        public string Name;
    }
} // namespace CatCafe.Data
