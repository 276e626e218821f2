/*
 * Serializable shelf entry describing one shelf item: its type, an active flag, a social-network
 * flag, icon and banner sprites, a URL, localization keys for the title, description and verb, and
 * a reward string.
 */
using UnityEngine;
using CatCafe.Enums;

namespace CatCafe.Data
{
    [System.Serializable]
    public class ShelfItemData : ItemData
    {
        public ShelfItemType ShelfItemType;

        public bool Active;

        public bool IsSocialNetwork;

        public IconSpriteType Icon;

        public IconSpriteType Banner;

        public string URL;

        public string TitleLocalizationKey;

        public string DescriptionLocalizationKey;

        public string VerbLocalizationKey;

        public string Reward;
    }
}
