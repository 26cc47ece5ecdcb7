using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Jalvivex.Common.Utils.JwtAuthorization
{
	/// <summary>
	/// Claims are mapped by their JsonProperty names. The Guid fields need valid GUID text, or
	/// deserialization fails.
	/// </summary>
	public class JwtSecurityToken
	{
		[JsonProperty("nonce")]
		public Guid Nonce { get; set; }
		[JsonProperty("jti")]
		public Guid Jti { get; set; }//Authorization (Session) ID
		[JsonProperty("exp")]
		public int Exp { get; set; }//expiration date with accuracy to seconds
		[JsonProperty("nbf")]
		public int Nbf { get; set; }//Not Before: Time at which the JWT starts to be valid. With accuracy to seconds. 
		[JsonProperty("iat")]
		public int Iat { get; set; }//Issued at: Time at which the JWT was issued. With accuracy to seconds. 
		[JsonProperty("iss")]
		public string Issuer { get; set; }
		[JsonProperty("aud")]
		public string Audience { get; set; }
		[JsonProperty("sub")]
		public string Subject { get; set; }
		[JsonProperty("typ")]
		public string Type { get; set; }
		[JsonProperty("azp")]
		public string ClientId { get; set; }
		[JsonProperty("session_state")]
		public Guid SessionState { get; set; }
		[JsonProperty("client_session")]
		public Guid ClientSession { get; set; }
		[JsonProperty("allowed-origins")]
		public string[] AllowedOrigins { get; set; }
		[JsonProperty("realm_access")]
		public Dictionary<string, string[]> RealmAccess { get; set; }
		[JsonProperty("resource_access")]
		public Dictionary<string, Dictionary<string, string[]>> ResourceAccess { get; set; }//[organizationId] - [roleType] - [roleId]
		[JsonProperty("name")]
		public string Name { get; set; }
		[JsonProperty("preferred_username")]
		public string PreferredUsername { get; set; }
		[JsonProperty("given_name")]
		public string GivenName { get; set; }
		[JsonProperty("family_name")]
		public string FamilyName { get; set; }
		[JsonProperty("email")]
		public string Email { get; set; }

		/// <summary>
		/// Requires the "sub" claim; a null Subject throws here.
		/// </summary>
		public string Id => Subject.ToString();
		public DateTime ValidFrom => new DateTime();    // not implemented because always 0
		/// <summary>
		/// Exp counts seconds from 1970-01-01; 86400 gives 1970-01-02. The resulting DateTimeKind
		/// is Unspecified.
		/// </summary>
		public DateTime ValidTo => new DateTime(1970, 1, 1).AddSeconds(Exp);
		public string[] GetRoles()
		{
			// Requires realm_access to be present and to contain a "roles" key; otherwise this
			// throws.
			return RealmAccess["roles"];
		}
    }
}
