/*
 * Static lookup tables and helpers for building random customers. They hold a chance per part
 * type, the part types chosen independently or by ethnicity, relative weights per ethnicity, and
 * cached enum value arrays.
 */
using System;
using System.Collections.Generic;

using CatCafe.Enums;
using UnityEngine;

namespace CatCafe.CustomerGenerator
{
    public static class CustomerRandomizerHelper
    {
        /// <summary>
        /// Chance per part type, from 0 to 1. Types at 1.0 appear on every customer, and Hats at
        /// 0.05 on about one in twenty.
        /// </summary>
        public static readonly Dictionary<string, Single> PartTypesToProbability = new Dictionary<string, Single>
        {
            { "Skins", 1.0F},
            { "Hairstyles", 1.0F},
            { "Eyes", 1.0F },
            { "Mouths", 1.0F },
            { "Noses", 1.0F },
            { "Brows", 1.0F },
            { "Shirts", 1.0F },
            { "Skirts", 0.3F },
            { "Pants", 1.0F },
            { "Shoes", 1.0F },
            { "Socks", 1.0F },
            { "Hats", 0.05F },
            { "Bracelets", 0.2F },
            { "Glasses", 0.1F },
            { "Belts", 0.7F },
            { "Beards", 0.5F }
        };

        public static readonly string[] IndependentPartTypes = { "Skins" };

        public static readonly string[] EthnicityBasedPartTypes =
        {
            "Skins",
            "Eyes",
            "Hairstyles"
        };

        /// <summary>
        /// Relative weights that total 200, so America's 120 is 60% of the total and Ethiopia's 10
        /// is 5%.
        /// </summary>
        public static readonly Dictionary<Ethnicity, Int32> EthnicityWeights = new Dictionary<Ethnicity, Int32>
        {
            { Ethnicity.America, 120 },
            { Ethnicity.China, 30 },
            { Ethnicity.Ethiopia, 10 },
            { Ethnicity.India, 20 },
            { Ethnicity.Norway, 20 }
        };

        /// <summary>
        /// Enum.GetValues runs once here, so callers share these arrays instead of rebuilding them
        /// on each use.
        /// </summary>
        public static readonly Array PersonalityTypes = Enum.GetValues(typeof(PersonalityType));
        public static readonly Array StarSigns = Enum.GetValues(typeof(StarSign));

        /// <summary>
        /// Linear search using string equality, which is ordinal and case-sensitive; an empty array
        /// returns false.
        /// </summary>
        public static bool DoesContain(string[] array, string value)
        {
            foreach (string item in array)
            {
                if (item == value)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
