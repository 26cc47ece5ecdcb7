/*
 * Base for objects that write themselves as compact JSON and fill themselves back in from JSON.
 * Shared Newtonsoft.Json settings skip default-valued members on write and populate defaults on
 * read.
 */
using Newtonsoft.Json;

namespace Jalvivex.Common.Utils
{
    public abstract class JsonContainerBase
    {
        private static readonly JsonSerializerSettings jsonSettings = new JsonSerializerSettings
        {
            DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate
        };

        public virtual string Serialize()
        {
            return JsonConvert.SerializeObject(this, Formatting.None, jsonSettings);
        }

        public virtual void Deserialize(string serialized)
        {
            // Updates this instance in place rather than creating a new one.
            JsonConvert.PopulateObject(serialized, this, jsonSettings);
        }

        public static JsonSerializerSettings JsonSettings => jsonSettings;
    }
}
