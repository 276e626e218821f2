/*
 * Holds a list of ItemData items and looks them up by string ID. Lookups scan the list in order,
 * and random picks use the RandomItem extension.
 */
using System.Collections.Generic;
using System.Linq;
using Runaway.Extensions;

namespace CatCafe.Data
{
    public class DataProvider<T> where T : ItemData
    {
        public IList<T> Items { get; private set; }

        public DataProvider()
        {
            Items = new List<T>();
        }

        public void SetItems(IList<T> items)
        {
            // Stores the caller's list itself, so later changes to that list show up here.
            Items = items;
        }

        public T GetByID(string id)
        {
            // A linear scan: with duplicate IDs the first match wins, and default(T) is returned
            // when there is no match.
            return Items.FirstOrDefault((i) => { return i.ID == id; });
        }

        public bool ContainsID(string id)
        {
            return Items.Any((i) => { return i.ID == id; });
        }

        public List<string> GetAllItemIDs()
        {
            List<string> itemIDs = new List<string>();
            foreach (T item in Items)
            {
                itemIDs.Add(item.ID);
            }

            return itemIDs;
        }

        #region Random
        public string GetRandomItemID()
        {
            // Takes the ID from a random item, so it relies on GetRandomItem returning one.
            return GetRandomItem().ID;
        }

        public T GetRandomItem()
        {
            return Items.RandomItem();
        }
        #endregion
    }
}
