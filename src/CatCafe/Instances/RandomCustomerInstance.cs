/*
 * A serializable record of one generated customer: sex, names, age, occupation ID, ethnicity,
 * personality type, star sign, a uniqueness flag and a list of component instances.
 */
using System;
using System.Collections.Generic;
using CatCafe.Enums;

namespace CatCafe.Instances
{
        [Serializable]
        public class RandomCustomerInstance
        {
                public bool IsMale;
                public string FirstName;
                public string LastName;
                public int Age;
                public string OccupationID;
                public bool IsUniqueCustomer;

                public Ethnicity Ethnicity;
                public PersonalityType PersonalityType;
                public StarSign StarSign;
                public List<CustomerComponentInstance> Components;

                /// <summary>
                /// This constructor never sets LastName, so it stays null, and IsUniqueCustomer is
                /// false unless passed.
                /// </summary>
                public RandomCustomerInstance(bool isMale,
                        string firstName,
                        int age,
                        string occupationID,
                        Ethnicity ethnicity,
                        PersonalityType personalityType,
                        StarSign starSign,
                        List<CustomerComponentInstance> components,
                        bool isUniqueCustomer = false)
                {

                        IsMale = isMale;
                        FirstName = firstName;
                        Age = age;
                        OccupationID = occupationID;

                        Ethnicity = ethnicity;
                        PersonalityType = personalityType;
                        StarSign = starSign;
                        // The list is kept by reference, so later changes to the caller's list
                        // also show up here.
                        Components = components;

                        IsUniqueCustomer = isUniqueCustomer;
                }
        }

}
