/*
 * Serializable news item with one set of title, body and button text per language, plus image,
 * button link and active flags. Its date is stored as a Unix timestamp proxy and becomes Date
 * after deserialization. GetNewsFields maps a SystemLanguage to its field, and
 * HasFieldsForLanguage uses it to decide whether an item has text to show.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using CatCafe.Managers;

namespace CatCafe.Data
{
	[Serializable]
	public class NewsData : ItemData, ISerializationCallbackReceiver
	{
		[NonSerialized]
		public DateTime Date;

		public long DateProxy;

		public string Image;

		public bool IsActive;
		
		public bool ButtonActive;

		public string ButtonURL;
		
		public NewsFieldsData English;

		public NewsFieldsData Spanish;

		public NewsFieldsData Japanese;
		
		public NewsFieldsData French;
		
		public NewsFieldsData Portugese;
		
		public NewsFieldsData Italian;
		
		public NewsFieldsData German;
		
		public NewsFieldsData ChineseSimplified;
		
		public NewsFieldsData ChineseTraditional;

		public NewsFieldsData Dutch;
		
		public NewsFieldsData Korean;
		
		public NewsFieldsData Vietnamese;
		
		public NewsFieldsData Russian;
		
		public NewsFieldsData Swedish;
		
		public NewsFieldsData Danish;
		
		public NewsFieldsData Finnish;
		
		public NewsFieldsData Norwegian;
		
		public NewsFieldsData Turkish;
		
		public NewsFieldsData Greek;
		
		public NewsFieldsData Indonesian;
		
		public NewsFieldsData Thai;

		/// <summary>
		/// Twenty-one languages are mapped. Any other SystemLanguage returns null, including
		/// Unknown and the plain Chinese value, which is separate from the Simplified and
		/// Traditional ones.
		/// </summary>
		public NewsFieldsData GetNewsFields(SystemLanguage lang) {
			switch (lang)
			{
				case SystemLanguage.English: return this.English;
				case SystemLanguage.Spanish: return this.Spanish;
				case SystemLanguage.Japanese: return this.Japanese;
				case SystemLanguage.French: return this.French;
				case SystemLanguage.Portuguese: return this.Portugese;
				case SystemLanguage.Italian: return this.Italian;
				case SystemLanguage.German: return this.German;
				case SystemLanguage.ChineseSimplified: return this.ChineseSimplified;
				case SystemLanguage.ChineseTraditional: return this.ChineseTraditional;
				case SystemLanguage.Dutch: return this.Dutch;
				case SystemLanguage.Korean: return this.Korean;
				case SystemLanguage.Vietnamese: return this.Vietnamese;
				case SystemLanguage.Russian: return this.Russian;
				case SystemLanguage.Swedish: return this.Swedish;
				case SystemLanguage.Danish: return this.Danish;
				case SystemLanguage.Finnish: return this.Finnish;
				case SystemLanguage.Norwegian: return this.Norwegian;
				case SystemLanguage.Turkish: return this.Turkish;
				case SystemLanguage.Greek: return this.Greek;
				case SystemLanguage.Indonesian: return this.Indonesian;
				case SystemLanguage.Thai: return this.Thai;
				default: return null;
			}
		}

		// This method is useful for client side to decide weather it should show the news item.
		public bool HasFieldsForLanguage(SystemLanguage language)
        {
			var language_fields = this.GetNewsFields(language);
			if(language_fields == null )
			{
				return false;
			}
			// Only null is rejected: empty Title or Body strings still pass, and ButtonText isn't
			// checked.
			if(language_fields.Title == null || language_fields.Body == null) {
				return false;
			}

			return true;
        }

		public void OnAfterDeserialize()
        {
            // Date holds its default until this runs; TimeManager converts the Unix timestamp.
            Date = TimeManager.GetDateTimeFromUnixTimestamp(DateProxy);
        }

        public void OnBeforeSerialize()
        {
        }
	}
} // namespace CatCafe.Data
