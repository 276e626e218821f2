/*
 * Builds a colour lookup keyed by enum value from the inspector-set hexColours array and answers
 * lookups through static methods. The dictionary is static, so every ColourReference instance
 * writes into the same table. Lookups find a colour only after some instance's Awake has added it.
 */
using CatCafe.Enums;
using System.Collections.Generic;
using UnityEngine;

namespace CatCafe.Managers
{
    public class ColourReference : MonoBehaviour
    {
        [SerializeField]
        public ColourDefiner[] hexColours;

        private static Dictionary<ColourEnum, Color> Colours = new Dictionary<ColourEnum, Color>();

        private void Awake()
        {
                foreach(ColourDefiner colourDefiner in hexColours)
                {
                        // A repeated enum value replaces the earlier one, so the last definition
                        // processed wins.
                        AddColour(colourDefiner.colour, colourDefiner.colourName);
                }
        }

        private void AddColour(Color colour, ColourEnum colourToOverride)
        {
                if(Colours.ContainsKey(colourToOverride))
                {
                        Colours[colourToOverride] = colour;
                        return;
                }
                Colours.Add(colourToOverride, colour);
        }

        public static Color GetColour(ColourEnum colour)
        {
                if (Colours.ContainsKey(colour))
                {
                        Color c = Colours[colour];
                        return c;
                }
                // An unregistered colour comes back black instead of throwing.
                return Color.black;
        }

        public static Color GetColourFromItemRarity(ItemRarity rarity)
        {
                // Each listed rarity maps to its colour entry; any other rarity logs a warning and
                // also returns black.
                switch (rarity)
                {
                        case ItemRarity.Common:     return GetColour(ColourEnum.CommonRarity);
                        case ItemRarity.Uncommon:   return GetColour(ColourEnum.UncommonRarity);
                        case ItemRarity.Rare:       return GetColour(ColourEnum.RareRarity);
                        case ItemRarity.Epic:       return GetColour(ColourEnum.EpicRarity);
                        case ItemRarity.Legendary:  return GetColour(ColourEnum.LegendaryRarity);

                        default:
                                Debug.LogWarningFormat("Was unable to find color for rarity: {0}", rarity.ToString());
                                return Color.black;
                }
        }
    }

}
