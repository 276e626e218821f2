/*
 * Serializable row for one customer part; its properties split the comma-separated Tags and
 * Clashes strings into lists.
 */
using System;
using System.Collections.Generic;

using CatCafe.Enums;
using UnityEngine;

namespace CatCafe.Data
{
    [Serializable]
    public class PartItemData : ItemData
    {
        public string IdInType;
        public string Type;
        public string Alias;
        public string Tags;
        public string Clashes;
        public string Path;
        public string[] Resources;
        public PartColor PartColor;
        public bool RandomCustomerChoosable;

        public string UniqueId
        {
            // Type Hats with IdInType 3 gives Hats_3.
            get { return Type + "_" + IdInType; }
        }

        /// <summary>
        /// Splits on commas only and does not trim, so "red, tall" gives "red" and " tall"; a new
        /// list is built on each access.
        /// </summary>
        public List<string> TagList
        {
            get
            {
                List<string> taglist = new List<string>();
                char[] Split = {','};
                string[] tags = Tags.Split(Split);
                foreach (string tag in tags)
                {
                    taglist.Add(tag);
                }

                return taglist;
            }
        }

        /// <summary>
        /// Commas separate groups and underscores separate the tags within a group, so
        /// "long_hair,hat" gives [long, hair] and [hat].
        /// </summary>
        public List<string[]> ClashArrays
        {
            get
            {
                List<string[]> clashes = new List<string[]>();

                char[] Split = {','};
                string[] ClashList = Clashes.Split(Split);

                char[] IDSplit = { '_' };
                for (int i = 0; i < ClashList.Length; i++)
                {
                    clashes.Add(ClashList[i].Split(IDSplit));
                }

                return clashes;
            }
        }
    }
}
