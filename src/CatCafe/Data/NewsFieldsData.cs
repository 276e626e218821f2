/*
 * Serializable per-language news text; NewsData requires Title and Body to be non-null.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using CatCafe.Managers;

namespace CatCafe.Data
{
	[Serializable]
	public class NewsFieldsData : ItemData
	{		
		public string Title;
		public string Body;
        public string ButtonText;
	}
} // namespace CatCafe.Data
