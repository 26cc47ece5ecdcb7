/*
 * Checks a prefix trie and the validation of RS256 bearer tokens for the terminal. Tokens are
 * signed with a fresh RSA key, whose public part, issuer and resource form the Keycloak
 * configuration. Each failing case changes one claim or the key.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using Jalvivex.Common.Utils.JwtAuthorization;
using Jalvivex.Common.Utils.Trie;
using Jose;
using Xunit;

namespace Jalvivex.Tests.Utils
{
	public class UtilsTests
	{
		[Fact]
		public void TrieFindsValuesByPrefix()
		{
			var trie = new Trie<string>();
			trie.Add("aapl", "Apple");
			trie.Add("aal", "American");
			trie.Add("msft", "Microsoft");

			// Prefix "aa" finds both values; their order is not relied on, hence the sort.
			Assert.Equal(new[] { "American", "Apple" }, trie.GetFromPrefix("aa").OrderBy(x => x));
			Assert.Empty(trie.GetFromPrefix("x"));
			Assert.True(trie.Remove("aapl", "Apple"));
			Assert.False(trie.ContainsIndex("aapl"));
			Assert.Equal(new[] { "American" }, trie.GetFromPrefix("a"));
		}

		private class KeyReader : IKeyCloakConfigReader
		{
			public KeycloakConfig WebConfig { get; set; }
			public KeycloakConfig TerminalConfig { get; set; }
		}

		/// <summary>
		/// Seconds since the Unix epoch, the form of the iat and exp claims.
		/// </summary>
		private static long Seconds(DateTime time) => (long)(time - new DateTime(1970, 1, 1)).TotalSeconds;

		private static string Token(RSA key, DateTime issued, DateTime expires, string audience = "terminal") =>
			JWT.Encode(new System.Collections.Generic.Dictionary<string, object>
			{
				{ "sub", "trader1" }, { "iss", "realm" }, { "aud", audience },
				{ "iat", Seconds(issued) }, { "exp", Seconds(expires) }
			}, key, JwsAlgorithm.RS256);

		[Fact]
		public void TerminalTokenIsValidatedAgainstKeyIssuerAudienceExpiryAndRevocation()
		{
			using var key = RSA.Create(2048);
			using var otherKey = RSA.Create(2048);
			var config = new KeycloakConfig { RealmPublicKey = Convert.ToBase64String(key.ExportSubjectPublicKeyInfo()), Issuer = "realm", Resource = "terminal" };
			var validator = new WebRequestsValidator(new KeyReader { WebConfig = config, TerminalConfig = config });
			var now = DateTime.UtcNow;

			// A "bearer " prefix is accepted, and the token's Id comes from the sub claim.
			Assert.True(validator.ValidateTerminal("bearer " + Token(key, now, now.AddMinutes(5)), out var token));
			Assert.Equal("trader1", token.Id);

			Assert.False(validator.ValidateTerminal(Token(otherKey, now, now.AddMinutes(5)), out token));
			Assert.Null(token);
			Assert.False(validator.ValidateTerminal(Token(key, now, now.AddMinutes(5), "web"), out _));
			Assert.False(validator.ValidateTerminal(Token(key, now.AddHours(-2), now.AddHours(-1)), out _));
			Assert.False(validator.ValidateTerminal("", out _));

			// A revoke time one minute after the token was issued makes it invalid, although it
			// has not expired.
			validator.RevokeTime = now.AddMinutes(1);
			Assert.False(validator.ValidateTerminal(Token(key, now, now.AddMinutes(5)), out _));
		}
	}
}
