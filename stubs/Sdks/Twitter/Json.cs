// Stand-in for TwitterKit's bundled MiniJSON (TwitterKit.ThirdParty.MiniJSON.Json), on Newtonsoft.Json: objects as Dictionary<string, object>, arrays as List<object>.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TwitterKit.ThirdParty.MiniJSON
{
    public static class Json
    {
        public static object Deserialize(string json)
        {
            if (json == null)
            {
                return null;
            }
            try
            {
                // Dates stay strings, as MiniJSON leaves them.
                using (var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None })
                {
                    return ToPlain(JToken.ReadFrom(reader));
                }
            }
            catch (JsonReaderException)
            {
                return null;
            }
        }

        /// <summary>
        /// Other objects are written with their public members here, while MiniJSON writes their
        /// ToString() result as a string.
        /// </summary>
        public static string Serialize(object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }

        private static object ToPlain(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Object:
                    return ((JObject)token).Properties().ToDictionary(p => p.Name, p => ToPlain(p.Value));
                case JTokenType.Array:
                    return token.Select(ToPlain).ToList();
                case JTokenType.Null:
                    return null;
                default:
                    return ((JValue)token).Value;
            }
        }
    }
}
