/*
 * Serializable key and string pair for one localized text.
 */
using System;

namespace CatCafe.Data
{
	[Serializable]
	public class LocalizationStringData
	{		
		public string Key;
		public string String;
	}
} // namespace CatCafe.Data
