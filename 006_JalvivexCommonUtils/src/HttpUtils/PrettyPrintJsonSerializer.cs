/*
 * Serializes objects to indented JSON with the same camel-case settings as the condensed
 * serializer.
 */
using Newtonsoft.Json;

namespace Jalvivex.Common.Utils.HttpUtils
{
    public class PrettyPrintJsonSerializer : IJsonSerializer
    {
        public string Serialize(object contentObject) =>
            JsonConvert.SerializeObject(contentObject, Formatting.Indented, CondensedJsonSerializer.CamelCasePropertyNames);
    }
}
