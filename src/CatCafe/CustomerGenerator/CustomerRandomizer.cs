/*
 * Builds random café customers. It draws an ethnicity and a true/false flag, turns them into a
 * list of tag clashes, and picks at most one part per part type while avoiding those clashes. It
 * then rolls a name, age, occupation, personality and star sign, and starts a coroutine that
 * applies the parts through MixAndMatch. A static list of part IDs already used this session
 * steers picks toward parts not yet shown. Each picked part can add its own clashes, so parts
 * chosen earlier narrow the choices for later types.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CatCafe.Animators;
using CatCafe.Data;
using CatCafe.Enums;
using CatCafe.Instances;
using CatCafe.Managers;
using Runaway.Extensions;
using UnityEngine;
using Zenject;

namespace CatCafe.CustomerGenerator
{
    public class CustomerRandomizer
    {
        /// <summary>
        /// These are bounds for the int overload of Random.Range, whose maximum is exclusive, so
        /// ages run from 21 to 39.
        /// </summary>
        private const int _customerAgeRangeMin = 21;
        private const int _customerAgeRangeMax = 40;

        private MixAndMatch _mixAndMatch;

        private DataManager _dataManager;
        private PartLookupManager _partLookupManager;
        private WorldManager _worldManager;
        private CustomerNameManager _customerNameManager;
        private CoroutineRunner _coroutineRunner;
        private ResourceManager _resourceManager;

        /// <summary>
        /// Static, so it is shared by every randomizer for the whole run. It is seeded from
        /// customers already in the world and grows with each new pick; it never shrinks here.
        /// </summary>
        private static IList<string> _otherPartsThisSession = new List<string>();

        /// <summary>
        /// Set on each RandomizeCustomer call and read later by PickOne for colour weights, so
        /// PickOne depends on it being drawn first.
        /// </summary>
        private Ethnicity _customerEthnicity;

        public CustomerRandomizer(
            DataManager dataManager,
            PartLookupManager partLookupManager,
            WorldManager worldManager,
            CustomerAnimator customerAnimator,
            CustomerNameManager customerNameManager,
            CoroutineRunner coroutineRunner,
            ResourceManager resourceManager)
        {
            _dataManager = dataManager;
            _partLookupManager = partLookupManager;
            _worldManager = worldManager;
            _customerNameManager = customerNameManager;
            _coroutineRunner = coroutineRunner;
            _resourceManager = resourceManager;

            // The customer animator is used only here, so every customer this randomizer builds is
            // applied to that one animator.
            _mixAndMatch = new MixAndMatch(partLookupManager, customerAnimator, resourceManager);

            // Seeding happens only while the list is empty, so later randomizers reuse the IDs
            // already gathered instead of rescanning the world.
            if (_otherPartsThisSession.Count == 0)
            {
                List<CustomerInstance> customers = _worldManager.GetAllNonVIPCustomersInWorld();

                foreach (CustomerInstance customer in customers)
                {
                    foreach (CustomerComponentInstance component in customer.RandomCustomerInstance.Components)
                    {
                        _otherPartsThisSession.Add(component.PartID);
                    }
                }
            }
        }

        /// <summary>
        /// Creates a Random Customer Instance and shows that customer to the player.
        /// </summary>
        public RandomCustomerInstance RandomizeCustomer(bool instant)
        {
            // Clears the previous customer's mix before a new set of parts is applied.
            _mixAndMatch.Reset();

            // CLASHES ------------------------
            List<string[]> clashes = new List<string[]>();

            _customerEthnicity = RandomExtensions.WeightedDictionary<Ethnicity>.GetWeightedValue(CustomerRandomizerHelper.EthnicityWeights);

            // Random.value lies between 0 and 1, so the flag is true about 30% of the time. It is
            // later passed to the name lookup as isMale and, when true, excludes parts tagged
            // FEMALE.
            bool gender = UnityEngine.Random.value <= 0.3f;

            // With no interactions recorded yet, the customer is fixed to a false flag and
            // America, overriding the rolls above.
            if (_worldManager.GetTotalInteractionCount() == 0)
            {
                gender = false;
                _customerEthnicity = Ethnicity.America;
            }

            // Each clash array is a tag set, and a part is rejected only if it carries every tag
            // in one array. So {"SKIN","DARK"} removes parts tagged with both SKIN and DARK, while
            // {"ASIAN"} removes any part carrying that tag.
            if (gender)
            {
                clashes.Add(new string[] { "FEMALE" });
            }
            else
            {
                clashes.Add(new string[] { "MALE" });
            }




            // An ethnicity with no branch here gets only the flag-based clash.
            if (_customerEthnicity == Ethnicity.America)
            {
                clashes.Add(new string[] { "ASIAN" });
                clashes.Add(new string[] { "AFRICAN" });
                clashes.Add(new string[] { "SKIN", "YELLOW" });
                clashes.Add(new string[] { "SKIN", "DARK" });
            }
            else if (_customerEthnicity == Ethnicity.China)
            {
                clashes.Add(new string[] { "SKIN", "MEDIUM" });
                clashes.Add(new string[] { "SKIN", "DARK" });

                clashes.Add(new string[] { "EYES", "GREEN" });
                clashes.Add(new string[] { "EYES", "BLUE" });
                clashes.Add(new string[] { "EYES", "BROWN" });

                clashes.Add(new string[] { "HAIR", "BLACK" });
                clashes.Add(new string[] { "HAIR", "BLOND" });
                clashes.Add(new string[] { "HAIR", "DARK" });
                clashes.Add(new string[] { "HAIR", "LIGHT" });
                clashes.Add(new string[] { "HAIR", "GREY" });
                clashes.Add(new string[] { "HAIR", "RED" });

                clashes.Add(new string[] { "AFRICAN" });
            }
            else if (_customerEthnicity == Ethnicity.Ethiopia)
            {
                clashes.Add(new string[] { "SKIN", "MEDIUM" });
                clashes.Add(new string[] { "SKIN", "FAIR" });
                clashes.Add(new string[] { "SKIN", "YELLOW" });
                clashes.Add(new string[] { "EYES", "GREEN" });

                clashes.Add(new string[] { "ASIAN" });

                clashes.Add(new string[] { "HAIR", "BROWN" });
                clashes.Add(new string[] { "HAIR", "DARK" });
                clashes.Add(new string[] { "HAIR", "BLACK" });
                clashes.Add(new string[] { "HAIR", "BLOND" });
                clashes.Add(new string[] { "HAIR", "LIGHT" });
                clashes.Add(new string[] { "HAIR", "GREY" });
                clashes.Add(new string[] { "HAIR", "RED" });
            }
            else if (_customerEthnicity == Ethnicity.Norway)
            {
                clashes.Add(new string[] { "SKIN", "MEDIUM" });
                clashes.Add(new string[] { "SKIN", "DARK" });
                clashes.Add(new string[] { "SKIN", "YELLOW" });

                clashes.Add(new string[] { "HAIR", "DARK" });

                clashes.Add(new string[] { "ASIAN" });
                clashes.Add(new string[] { "AFRICAN" });

            }
            else if (_customerEthnicity == Ethnicity.India)
            {
                clashes.Add(new string[] { "SKIN", "YELLOW" });
                clashes.Add(new string[] { "SKIN", "FAIR" });

                clashes.Add(new string[] { "HAIR", "LIGHT" });
                clashes.Add(new string[] { "HAIR", "BLOND" });

                clashes.Add(new string[] { "ASIAN" });
                clashes.Add(new string[] { "AFRICAN" });
            }

            //----------------------------

            // First the CustomerInstance has a List of their Parts ----------------
            List<CustomerComponentInstance> parts = new List<CustomerComponentInstance>();


            // then these are added to the CustomerInstance

            List<PartItemData> sharedParts = _partLookupManager.GetAllPartsOfType("Shared");

            // Shared-type parts go on every customer without clash, probability or session checks.
            foreach (PartItemData sharedPart in sharedParts)
            {
                parts.Add(new CustomerComponentInstance(sharedPart.ID));
            }

            //after these parts are added, the parts are picked from the CustomerPartsDB clash and ethnicity considerations are taken into consideration
            // the parts above do not have tags and they do have will be set below

            foreach (KeyValuePair<string, float> kvp in CustomerRandomizerHelper.PartTypesToProbability)
            {
                // Iteration order matters. PickOne appends the chosen part's own clashes to this
                // list, so later part types are filtered by earlier picks. A null result leaves
                // that part type off this customer.
                PartItemData customerPart = PickOne(_partLookupManager.GetAllPartsOfType(kvp.Key), kvp.Value, clashes);

                if (customerPart != null)
                {
                    parts.Add(new CustomerComponentInstance(customerPart.ID));

                    // Recorded here so that later customers, including those built by other
                    // randomizers, favour parts not yet used.
                    if (!_otherPartsThisSession.Contains(customerPart.ID))
                    {
                        _otherPartsThisSession.Add(customerPart.ID);
                    }

                }
            }

            string firstName = _customerNameManager.GetRandomFirstName(_customerEthnicity, gender);

            int age = UnityEngine.Random.Range(_customerAgeRangeMin, _customerAgeRangeMax);

            string occupationID = _dataManager.CustomerOccupationDB.GetRandomItemID();

            // The int overload of Random.Range excludes the maximum, so every index from 0 to
            // Length - 1 can be drawn; the same applies to star signs.
            PersonalityType personality = (PersonalityType) CustomerRandomizerHelper.PersonalityTypes.GetValue(UnityEngine.Random.Range(0, CustomerRandomizerHelper.PersonalityTypes.Length));

            StarSign starSign = (StarSign) CustomerRandomizerHelper.StarSigns.GetValue(UnityEngine.Random.Range(0, CustomerRandomizerHelper.StarSigns.Length));
            
            // The same parts list goes to MixAndMatch and to the returned instance. The visuals
            // are applied by the coroutine started here, and this method does not wait for it.
            _mixAndMatch.Components = parts;
            _coroutineRunner.StartCoroutine(_mixAndMatch.Apply(instant));

            return new RandomCustomerInstance(gender, firstName, age, occupationID, _customerEthnicity, personality, starSign, parts, false);
        }

        public void ApplyCustomerParts(List<CustomerComponentInstance> CustomerParts , bool instant)
        {
            // Reapplies a given list of parts with no random picks, clash checks or session
            // tracking.
            _mixAndMatch.Reset();
            _mixAndMatch.Components = CustomerParts;
            _coroutineRunner.StartCoroutine(_mixAndMatch.Apply(instant));
        }



        /// <summary>
        /// Picks one of the parts supplied applying all considerations to the selection such as probability, clashes, ethnicity & colour.
        /// </summary>
        PartItemData PickOne(List<PartItemData> choices, float partProbability, List<string[]> clashList)
        {
            // ABORT? -------------------
            //decides whether it won't put a part at all

            if (UnityEngine.Random.Range(0f, 1f) > partProbability)
            {
                // The float overload of Random.Range includes both ends, so a probability of 1
                // never skips, while 0.25 skips roughly three picks in four.
                return null;
            }

            // Holds valid parts that are not yet used this session and are not of an independent
            // type. Picks come from this narrower list whenever it is non-empty.
            List<PartItemData> partChoicesLimitedThisSession = new List<PartItemData>();

            List<PartItemData> validPartChoices = new List<PartItemData>();

            // then also add in some colour stuff

            Dictionary<PartItemData, int> weightedChoices = new Dictionary<PartItemData, int>();

            // CLASHES ----------------------------------
            foreach (PartItemData part in choices)
            {
                bool validChoice = true;

                bool hasBeenOnThisSession = false;
                if (_otherPartsThisSession.Contains(part.ID))
                {
                    hasBeenOnThisSession = true;
                }


                foreach (string[] clash in clashList)
                {
                    int clashLength = 0;
                    foreach (string clashString in clash)
                    {
                        if (part.TagList.Contains(clashString))
                        {
                            clashLength++;
                        }
                    }

                    // A rejection needs every tag of the clash to be present; partial matches are
                    // allowed. Later clashes are still checked after a rejection, but they cannot
                    // restore validity.
                    if (clashLength == clash.Length)
                    {
                        validChoice = false;
                    }
                }

                //Or if it is a VIP only part or enabled
                if (!part.RandomCustomerChoosable || part.Path.Contains("VIPParts"))
                {
                    // Parts that are not randomly choosable, or whose path lies under VIPParts,
                    // are never picked here, whatever their tags.
                    validChoice = false;
                }

                // finally, pass the go ahead
                if (validChoice)
                {
                    validPartChoices.Add(part);

                    // Independent part types never enter the limited list, so they are always
                    // drawn from all valid parts, repeats included.
                    if (!hasBeenOnThisSession && Array.IndexOf(CustomerRandomizerHelper.IndependentPartTypes, part.Type) == -1)
                    {
                        partChoicesLimitedThisSession.Add(part);
                    }
                }
            }
            //if all choice are invalid just return null
            if (validPartChoices.Count == 0)
            {
                return null;
            }

            PartItemData chosen;

            if (partChoicesLimitedThisSession.Count > 0) //try to only include parts that haven't been added already this session
            {
                // All choices come from one GetAllPartsOfType call, so the first entry's type
                // stands for the whole list when deciding whether ethnicity-based colour weights
                // apply.
                if (CustomerRandomizerHelper.DoesContain(CustomerRandomizerHelper.EthnicityBasedPartTypes, partChoicesLimitedThisSession[0].Type))
                {
                    foreach (PartItemData part in partChoicesLimitedThisSession)
                    {
                        // Each part gets a weight from the ethnicity drawn in RandomizeCustomer,
                        // and the weighted draw below favours higher weights.
                        int weight = _dataManager.EthnicitiesToColorsManager.GetWeightForEthnicityAndPart(_customerEthnicity, part);
                        weightedChoices.Add(part, weight);
                    }

                    chosen = RandomExtensions.WeightedDictionary<PartItemData>.GetWeightedValue(weightedChoices);
                }
                else
                {
                    // Part types without colour weights get a uniform pick, and the exclusive
                    // upper bound covers every index.
                    chosen = partChoicesLimitedThisSession[UnityEngine.Random.Range(0, partChoicesLimitedThisSession.Count)];
                }                
            }
            else //if all the parts have been added already, include them anyway, because you need to have at least one part
            {               
                if (CustomerRandomizerHelper.DoesContain(CustomerRandomizerHelper.EthnicityBasedPartTypes, validPartChoices[0].Type))
                {
                    foreach (PartItemData part in validPartChoices)
                    {
                        int weight = _dataManager.EthnicitiesToColorsManager.GetWeightForEthnicityAndPart(_customerEthnicity, part);
                        weightedChoices.Add(part, weight);
                    }

                    chosen = RandomExtensions.WeightedDictionary<PartItemData>.GetWeightedValue(weightedChoices);
                }
                else
                {
                    chosen = validPartChoices[UnityEngine.Random.Range(0, validPartChoices.Count)];
                }

            }

            // i can't figure out why sometimes it returns null, Weighted Dictionary is being weird
            if (chosen == null)
            {                
                Debug.Log("COULD NOT CHOOSE A PART");
                Debug.Log(validPartChoices.ToString());
                Debug.Log(partChoicesLimitedThisSession.ToString());
                Debug.Log(CustomerRandomizerHelper.DoesContain(CustomerRandomizerHelper.EthnicityBasedPartTypes, validPartChoices[0].Type));
                Debug.Log(weightedChoices.ToString());
                return null;
            }

            // The chosen part's clash arrays are appended to the caller's list; this is how one
            // pick constrains the part types picked after it.
            foreach (string[] clashingNames in chosen.ClashArrays)
            {
                clashList.Add(clashingNames);
            }            
            
            return chosen;
        }        

        public void Cleanup()
        {
            // Delegates cleanup to the MixAndMatch instance this randomizer owns.
            _mixAndMatch.CleanUp();
        }
        
        
    }
}
