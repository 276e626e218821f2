using System;
using System.Collections.Generic;
using UnityEngine;

namespace Runaway.Extensions
{
    /// <summary>
    /// Reads and writes a table as a JSON object holding its rows in an "Items" array, e.g.
    /// {"Items":[{"ID":"1"},{"ID":"2"}]}, with JsonUtility's rules for the row type. The rows come back as a
    /// List, which the game's tables are (IGEventManager reads them "as List").
    /// </summary>
    public static class JsonHelper
    {
        // A list: the tables' users take it as one (IGEventManager reads Items as List<IGEventData>).
        public static List<T> FromJson<T>(string json)
        {
            return new List<T>(JsonUtility.FromJson<Wrapper<T>>(json).Items);
        }

        public static string ToJson<T>(T[] items)
        {
            Wrapper<T> wrapper = new Wrapper<T>();
            wrapper.Items = items;
            return JsonUtility.ToJson(wrapper);
        }

        [Serializable]
        private class Wrapper<T>
        {
            public T[] Items;
        }
    }
}
