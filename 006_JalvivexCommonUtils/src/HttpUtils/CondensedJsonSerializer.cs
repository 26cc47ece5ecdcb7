/*
 * Serializes objects to compact JSON with camel-cased property names.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Jalvivex.Common.Utils.HttpUtils
{
	public class CondensedJsonSerializer : IJsonSerializer
	{
		/// <summary>
		/// PrettyPrintJsonSerializer shares this instance, so changing these settings changes both
		/// outputs.
		/// </summary>
		public static readonly JsonSerializerSettings CamelCasePropertyNames = 
			new JsonSerializerSettings { ContractResolver = new CamelCasePropertyNamesContractResolver() };

		public string Serialize(object contentObject) =>
			JsonConvert.SerializeObject(contentObject, CamelCasePropertyNames);
	}
}
