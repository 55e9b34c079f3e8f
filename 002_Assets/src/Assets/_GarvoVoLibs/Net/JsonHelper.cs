using System;

using Newtonsoft.Json;

namespace Assets._GarvoVoLibs.Net
{
    /// <summary>
    /// The JSON of games, signals and settings. Members typed as a base class or interface carry
    /// their concrete type, so that games, turn steps and signal lists come back whole.
    /// </summary>
    public static class JsonHelper
    {
        private static readonly JsonSerializerSettings settings = new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto };
        private static readonly JsonSerializerSettings prettySettings = new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto, Formatting = Formatting.Indented };

        public static string Serialize(object value)
        {
            return JsonConvert.SerializeObject(value, settings);
        }

        public static string SerializePretty(object value)
        {
            return JsonConvert.SerializeObject(value, prettySettings);
        }

        /// <summary>Indented JSON for logs; a value that can't be written gives the reason instead.</summary>
        public static string SerializePrettyCatchException(object value)
        {
            try
            {
                return SerializePretty(value);
            }
            catch (Exception e)
            {
                return "not serializable: " + e.Message;
            }
        }

        public static T Deserialize<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json, settings);
        }

        /// <summary>JSON of an object of the given type.</summary>
        public static object Deserialize(string json, Type type)
        {
            return JsonConvert.DeserializeObject(json, type, settings);
        }
    }
}
