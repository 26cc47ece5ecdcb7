using System;
using Jose;
using Newtonsoft.Json;

namespace Jalvivex.Common.Utils.JwtAuthorization
{
	public class JwtSecurityTokenHandler
	{
		private static readonly DateTime Epoch = new DateTime(1970, 1, 1);

		/// <summary>
		/// Checks the RS256 signature (a bad one throws IntegrityException), then the issuer, the
		/// audience, the expiry and, where given, the revocation time: a token issued before it is
		/// refused. Every refusal throws TokenValidationException.
		/// </summary>
		public void ValidateToken(string jwt, TokenValidationParameters parameters, out JwtSecurityToken token, DateTime? revokeTime)
		{
			token = null;
			var payload = JWT.Decode(jwt, parameters.IssuerSigningKey, JwsAlgorithm.RS256);
			var decoded = JsonConvert.DeserializeObject<JwtSecurityToken>(payload);
			if (decoded.Issuer != parameters.ValidIssuer)
			{
				throw new TokenValidationException($"Issuer {decoded.Issuer} is not valid");
			}
			if (decoded.Audience != parameters.ValidAudience)
			{
				throw new TokenValidationException($"Audience {decoded.Audience} is not valid");
			}
			if (decoded.ValidTo < DateTime.UtcNow)
			{
				throw new TokenValidationException($"Token expired at {decoded.ValidTo}");
			}
			if (revokeTime.HasValue && Epoch.AddSeconds(decoded.Iat) < revokeTime.Value)
			{
				throw new TokenValidationException($"Token issued before revocation at {revokeTime.Value}");
			}
			token = decoded;
		}
	}
}
