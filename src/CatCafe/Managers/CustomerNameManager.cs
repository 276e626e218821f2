/*
 * Picks customer first names from ten name providers, one for each ethnicity and each value of the
 * isMale flag. Both public methods go through GetFirstNameDatabase, so a name looked up by ID must
 * use the same ethnicity and flag that selected its table when it was chosen.
 */
using CatCafe.Data;
using CatCafe.Enums;

namespace CatCafe.Managers {
    public class CustomerNameManager {

        /// <summary>
        /// Each field pair below is one ethnicity's boy and girl tables, chosen by the switch
        /// statements in GetFirstNameDatabase.
        /// </summary>
        public DataProvider<CustomerNameData> AmericanBoyNamesDB = new DataProvider<CustomerNameData>();
        public DataProvider<CustomerNameData> AmericanGirlNamesDB = new DataProvider<CustomerNameData>();
        public DataProvider<CustomerNameData> ChineseBoyNamesDB = new DataProvider<CustomerNameData>();
        public DataProvider<CustomerNameData> ChineseGirlNamesDB = new DataProvider<CustomerNameData>();
        public DataProvider<CustomerNameData> EthiopianBoyNamesDB = new DataProvider<CustomerNameData>();
        public DataProvider<CustomerNameData> EthiopianGirlNamesDB = new DataProvider<CustomerNameData>();
        public DataProvider<CustomerNameData> IndianBoyNamesDB = new DataProvider<CustomerNameData>();
        public DataProvider<CustomerNameData> IndianGirlNamesDB = new DataProvider<CustomerNameData>();
        public DataProvider<CustomerNameData> NorwegianBoyNamesDB = new DataProvider<CustomerNameData>();
        public DataProvider<CustomerNameData> NorwegianGirlNamesDB = new DataProvider<CustomerNameData>();


        public string GetRandomFirstName(Ethnicity customerEthnicity, bool isMale)
        {
            // Draws a random entry from the selected provider and returns its Name rather than its
            // ID.
            return GetFirstNameDatabase(customerEthnicity, isMale).GetRandomItem().Name;
        }

        public string LookupFirstName(string nameID, Ethnicity customerEthnicity, bool isMale)
        {
            // GetByID searches only the table chosen by ethnicity and flag, so passing a different
            // pair than the one used at creation searches the wrong list.
            return GetFirstNameDatabase(customerEthnicity, isMale).GetByID(nameID).Name;
        }


        DataProvider<CustomerNameData> GetFirstNameDatabase(Ethnicity ethnicity, bool isMale)
        {
            DataProvider<CustomerNameData> nameDB = AmericanBoyNamesDB; //if it fails, default to American boys db

            // When isMale is false and the ethnicity matches no case, the default above still
            // applies, so the name comes from a boys' table.
            if (isMale)
            {
                switch (ethnicity)
                {
                    case Ethnicity.America:
                        nameDB = AmericanBoyNamesDB;
                        break;
                    case Ethnicity.China:
                        nameDB = ChineseBoyNamesDB;
                        break;
                    case Ethnicity.Ethiopia:
                        nameDB = EthiopianBoyNamesDB;
                        break;
                    case Ethnicity.India:
                        nameDB = IndianBoyNamesDB;
                        break;
                    case Ethnicity.Norway:
                        nameDB = NorwegianBoyNamesDB;
                        break;
                }
            }
            else
            {
                switch (ethnicity)
                {
                    case Ethnicity.America:
                        nameDB = AmericanGirlNamesDB;
                        break;
                    case Ethnicity.China:
                        nameDB = ChineseGirlNamesDB;
                        break;
                    case Ethnicity.Ethiopia:
                        nameDB = EthiopianGirlNamesDB;
                        break;
                    case Ethnicity.India:
                        nameDB = IndianGirlNamesDB;
                        break;
                    case Ethnicity.Norway:
                        nameDB = NorwegianGirlNamesDB;
                        break;
                }
            }

            return nameDB;
        }
    }
}
