/*
 * Looks up how likely a part's colour is for a given ethnicity, using separate eye, hair and skin
 * weight tables.
 */
using System.Linq;

using CatCafe.Data;
using CatCafe.Enums;
using UnityEngine;

namespace CatCafe.Managers
{
    public class CustomerEthnicityToColorsManager
    {
        public DataProvider<EthnicitiesToEyeColorWeightsData> EyeColorWeightsDB =
            new DataProvider<EthnicitiesToEyeColorWeightsData>();

        public DataProvider<EthnicitiesToHairColorWeightsData> HairColorWeightsDB =
            new DataProvider<EthnicitiesToHairColorWeightsData>();

        public DataProvider<EthnicitiesToSkinColorWeightsData> SkinColorWeightsDB =
            new DataProvider<EthnicitiesToSkinColorWeightsData>();

        public void SetupManager()
        {

        }

        /// <summary>
        /// The part's type selects a table, the first row for the ethnicity is used, and that row
        /// gives the weight for the part's colour. Each table must hold a row for the ethnicity, or
        /// First throws. Other types keep 0, and any 0 becomes 1, so every part stays selectable.
        /// </summary>
        public int GetWeightForEthnicityAndPart(Ethnicity customerEthnicity, PartItemData part)
        {
            int weight = 0;

            switch (part.Type)
            {
                case "Hairstyles":
                {
                    weight = HairColorWeightsDB.Items
                        .Where(i => i.Ethnicity == customerEthnicity)
                        .First()
                        .GetValue(part.PartColor);
                    break;
                }

                case "Eyes":
                {
                    weight = EyeColorWeightsDB.Items
                        .Where(i => i.Ethnicity == customerEthnicity)
                        .First()
                        .GetValue(part.PartColor);
                    break;
                }

                case "Skins":
                {
                    weight = SkinColorWeightsDB.Items
                        .Where(i => i.Ethnicity == customerEthnicity)
                        .First()
                        .GetValue(part.PartColor);
                    break;
                }
            }

            if (weight == 0)
            {
                weight = 1;
            }

            return weight;
        }
    }
}
