/*
 * Generic serializable store of ItemInstance objects kept in a public list. It supports adding,
 * removing, and lookup by instance ID or by item ID. The provider classes here subclass it with
 * one concrete instance type each.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace CatCafe.Instances
{
    [Serializable]
    public class ItemInstanceProvider<T> where T : ItemInstance {

        public List<T> Items = new List<T>();

        public T AddInstance(T instance) {
            // Contains uses default equality, so adding the same object twice leaves one entry.
            // The passed instance is returned either way.
            if (Items.Contains(instance)) {
                return instance;
            }
            Items.Add(instance);
            return instance;
        }

        public T RemoveInstance(T instance) {
            Items.Remove(instance);
            return instance;
        }

        /// <summary>
        /// Looks the instance up first. If no ID matches, null goes to Remove, which removes
        /// nothing unless the list holds a null entry, and null is returned.
        /// </summary>
        public T RemoveInstanceForUniqueID(string id) {
            T instance = GetByUniqueID(id);
            return RemoveInstance(instance);
        }

        public T GetByUniqueID(string id) {
            // Returns the first match in list order, or null when none matches.
            return Items.FirstOrDefault(i => i.InstanceID == id);
        }

        public T GetByItemID(string id) {
            return Items.FirstOrDefault(i => i.ItemID == id);
        }

        public List<string> GetAllUniqueIDs() {
            List<string> uniqueIDs = new List<string>();
            foreach (T instance in Items) {
                uniqueIDs.Add(instance.InstanceID);
            }
            return uniqueIDs;
        }

        public string GetRandomUniqueID() {
            if (Items.Count == 0) {
                Debug.LogError("No item instances in DB");
                return null;
            }

            // The int Range overload excludes its upper bound, so the index lies in 0..Count-1;
            // with 3 items it picks 0, 1 or 2.
            int random = UnityEngine.Random.Range(0, Items.Count());
            return Items[random].InstanceID;
        }
    }
}
