/*
 * Answers part and mix queries by scanning DataManager's item lists with LINQ on every call.
 * DataManager arrives through the injected Initialise, which must run before any lookup.
 */
using CatCafe.Data;
using System.Linq;
using System.Collections.Generic;
using CatCafe.Enums;
using CatCafe.Instances;
using UnityEngine;
using Zenject;
using Newtonsoft.Json;

namespace CatCafe.Managers
{    
    public class PartLookupManager
    {
        private DataManager _dataManager;

        [Inject]
        void Initialise(DataManager dataManager)
        {
            _dataManager = dataManager;
        }

        public PartItemData GetPartDataForTypeAndIdInType(string partType, string idInType)
        {
            // Joins the type and the in-type ID with an underscore; for example, HAIR and 03 give
            // HAIR_03. The first match is returned, or null if there is none.
            string uniqueId = partType + "_" + idInType;

            var results = _dataManager.CustomerPartsDB.Items.Where(i => i.UniqueId == uniqueId);

            return results.FirstOrDefault();
        }

        public PartItemData GetPartDataForID(string id)
        {
            return _dataManager.CustomerPartsDB.Items.Where(i => i.ID == id).FirstOrDefault();
        }

        public List<PartItemData> GetAllPartsOfType(string partType)
        {
            // Returns a new list, which is empty when no part has this type.
            return _dataManager.CustomerPartsDB.Items.Where(i => i.Type == partType).ToList();
        }

        public PartTypeToMixesData GetResourcesForPartType(string partType)
        {
            // Returns the first entry for the part type, or null when there is none.
            var result = _dataManager.PartTypeToMixesDB.Items.Where(i => i.PartType == partType).FirstOrDefault();
            if (result != null)
            {
                return result;
            }

            return null;
        }
    }
}
