/*
 * Loads the part table and the part-type-to-mix table from JSON text assets into DataProviders
 * that other viewer components read.
 */
using System;
using System.Collections.Generic;
using System.IO;

using CatCafe.Data;
using UnityEngine;
using Runaway.Extensions;

namespace CatCafe.CustomerViewer
{
	public class CustomerPartData : MonoBehaviour
	{
        public DataProvider<PartItemData> CustomerPartsDB = new DataProvider<PartItemData>();
        public DataProvider<PartTypeToMixesData> PartTypeToMixesDB = new DataProvider<PartTypeToMixesData>();

	    private void Awake()
	    {   
	        // Awake runs before any Start, so controllers reading CustomerPartsDB in their Start
	        // find it filled.
	        CustomerPartsDB.SetItems(LoadDataBlob<PartItemData>("CustomerData/PartsData"));
	        PartTypeToMixesDB.SetItems(LoadDataBlob<PartTypeToMixesData>("CustomerData/PartTypesToMixes"));
        }

        /// <summary>
        /// Loads Resources/Data/&lt;blobName&gt; as text and parses it. Any failure, such as a
        /// missing asset, is logged and yields an empty list rather than null.
        /// </summary>
        private static IList<T> LoadDataBlob<T>(String blobName)
        {
            try
            {
                TextAsset dataAsset = Resources.Load(Path.Combine("Data", blobName)) as TextAsset;
                IList<T> items = JsonHelper.FromJson<T>(dataAsset.text);
                return items;
            }
            catch (Exception e)
            {
                Debug.LogFormat("Error loading {0} data blob:", blobName);
                Debug.LogFormat("{0}", e.Message);
                Debug.LogFormat("{0}", e.StackTrace);
                return new List<T>();
            }
        }
	}

}
