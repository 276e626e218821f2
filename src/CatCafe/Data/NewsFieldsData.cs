using System;
using UnityEngine;
using UnityEngine.UI;
using CatCafe.Managers;
using CatCafe.Managers.Data;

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
