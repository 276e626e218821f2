/*
 * Serializable manifest entry with an md5 value; FullPath joins file and type with a dot, so
 * "cats" and "json" give "cats.json".
 */
using System;

namespace CatCafe.Data
{
    [Serializable]
    public class ManifestItemData : ItemData
    {
        public string file;
		public string type;
		public string md5;

        public string FullPath
        {
            get
            {
                return file + "." + type;
            }
        }
    }
} // namespace CatCafe.Data
