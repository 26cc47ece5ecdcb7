namespace Jalvivex.Common.Utils.JwtAuthorization
{
	/// <summary>
	/// The realm's public key (Base64 of a DER SubjectPublicKeyInfo), the token issuer and the
	/// resource (audience) that one kind of client's tokens are checked against.
	/// </summary>
	public class KeycloakConfig
	{
		public string RealmPublicKey { get; set; }
		public string Issuer { get; set; }
		public string Resource { get; set; }
	}

	public interface IKeyCloakConfigReader
	{
		KeycloakConfig WebConfig { get; }
		KeycloakConfig TerminalConfig { get; }
	}

	public interface IJwtHttpRequestValidator
	{
	}
}
