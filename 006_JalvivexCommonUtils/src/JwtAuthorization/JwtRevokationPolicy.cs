/*
 * Holds a revocation policy read from JSON, with each property bound to the lowercase name given
 * in its JsonProperty attribute.
 */
using Newtonsoft.Json;

namespace Jalvivex.Common.Utils.JwtAuthorization
{
	public class JwtRevokationPolicy
	{
		[JsonProperty("id")]
		public string Id { get; set; }
		[JsonProperty("expiration")]
		public int Expiration { get; set; }//expiration time
		[JsonProperty("resource")]//organization id
		public string Resource { get; set; }
		[JsonProperty("action")]//group id
		public string Action { get; set; }
		[JsonProperty("notBefore")]//revocation time
		public int NotBefore { get; set; }
	}
}
