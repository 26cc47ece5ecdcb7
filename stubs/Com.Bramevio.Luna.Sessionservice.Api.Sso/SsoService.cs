// Stand-in for the sign-in service's client library (Com.Bramevio.Luna.Sessionservice.Api.Sso),
// which no registry serves, written from the calls in this repository. The sign-in service is a
// server we can't have, so this client plays it: a non-empty login and password get tokens naming
// the login, anything else is refused with UnauthorizedAccessException (the callers log the error
// and treat it as a reject). Tokens are unsigned JWTs ("alg":"none", "header.payload.") whose
// payload carries sub = login, typ ("Bearer" or "Refresh") and exp; the stand-in servers take the
// login of an unexpired Bearer token. No keys. It never asks for a second factor.
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.Json;

namespace Com.Bramevio.Luna.Sessionservice.Api.Sso
{
	public enum OtpType
	{
		None = 0
	}

	public class AuthorizeByPasswordRequest
	{
		public string Realm { get; set; }
		public string ClientId { get; set; }
		public string LoginOrEmail { get; set; }
		public string Password { get; set; }
	}

	public class AuthorizeBySecondFactorRequest
	{
		public string Code { get; set; }
		public string SecondFactorRequestId { get; set; }
	}

	public class RefreshAuthorizationRequest
	{
		public string Realm { get; set; }
		public string ClientId { get; set; }
		public string RefreshToken { get; set; }
	}

	public class Tokens
	{
		public string AccessToken { get; set; }
		public string RefreshToken { get; set; }
		/// <summary>Seconds the access token lives.</summary>
		public int AccessExpiresIn { get; set; }
		/// <summary>Seconds the refresh token lives.</summary>
		public int RefreshExpiresIn { get; set; }
	}

	public class FirstFactorAuthorizationResponse
	{
		public OtpType OtpType { get; set; }
		public string SecondFactorRequestId { get; set; }
		public Tokens Tokens { get; set; }
	}

	public static class SsoService
	{
		public class SsoServiceClient
		{
			private const int AccessSeconds = 300;
			private const int RefreshSeconds = 1800;
			public SsoServiceClient(string host, int port, bool useSSL)
			{
			}

			public FirstFactorAuthorizationResponse authorizeByFirstFactor(AuthorizeByPasswordRequest request)
			{
				if (string.IsNullOrEmpty(request.LoginOrEmail) || string.IsNullOrEmpty(request.Password))
					throw new UnauthorizedAccessException("Invalid user credentials");
				return new FirstFactorAuthorizationResponse
				{
					OtpType = OtpType.None,
					Tokens = Issue(request.LoginOrEmail)
				};
			}

			public Tokens authorizeBySecondFactor(AuthorizeBySecondFactorRequest request)
			{
				throw new UnauthorizedAccessException($"Unknown second factor request '{request.SecondFactorRequestId}'");
			}

			public Tokens refreshAuthorization(RefreshAuthorizationRequest request)
			{
				string login;
				try
				{
					var payload = JsonDocument.Parse(Base64UrlDecode(request.RefreshToken.Split('.')[1])).RootElement;
					var valid = payload.GetProperty("typ").GetString() == "Refresh"
						&& payload.GetProperty("exp").GetInt64() >= DateTimeOffset.UtcNow.ToUnixTimeSeconds();
					login = valid ? payload.GetProperty("sub").GetString() : null;
				}
				catch (Exception e)
				{
					throw new UnauthorizedAccessException("Invalid refresh token", e);
				}
				if (string.IsNullOrEmpty(login))
					throw new UnauthorizedAccessException("Refresh token is not valid or has expired");
				return Issue(login);
			}

			private static Tokens Issue(string login)
			{
				return new Tokens
				{
					AccessToken = Jwt(login, "Bearer", AccessSeconds),
					RefreshToken = Jwt(login, "Refresh", RefreshSeconds),
					AccessExpiresIn = AccessSeconds,
					RefreshExpiresIn = RefreshSeconds
				};
			}

			private static string Jwt(string login, string type, int seconds)
			{
				var claims = new Dictionary<string, object>
				{
					["sub"] = login, ["typ"] = type, ["exp"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds() + seconds
				};
				return Base64Url("{\"alg\":\"none\",\"typ\":\"JWT\"}") + "." + Base64Url(JsonSerializer.Serialize(claims)) + ".";
			}

			private static string Base64Url(string text) =>
				Convert.ToBase64String(Encoding.UTF8.GetBytes(text)).TrimEnd('=').Replace('+', '-').Replace('/', '_');

			private static string Base64UrlDecode(string text)
			{
				var s = text.Replace('-', '+').Replace('_', '/');
				return Encoding.UTF8.GetString(Convert.FromBase64String(s + new string('=', (4 - s.Length % 4) % 4)));
			}
		}
	}
}
