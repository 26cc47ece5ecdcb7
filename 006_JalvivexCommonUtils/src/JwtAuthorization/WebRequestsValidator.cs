/*
 * Validates JWT strings for two Keycloak realms, web and terminal, and each realm has its own RSA
 * signing key, issuer and audience taken from configuration. The constructor builds both parameter
 * sets once by decoding each realm's Base64 public key into an RSACryptoServiceProvider. Both
 * public validate methods reject null or empty input and then share one private routine, which
 * strips the bearer prefix, hands the token to the handler and turns every exception into a false
 * result. Only terminal validation passes the current RevokeTime.
 */
using System;
using System.Security.Cryptography;
using Jose;
using NLog;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Utilities.Encoders;
using Org.BouncyCastle.X509;

namespace Jalvivex.Common.Utils.JwtAuthorization
{
    /// <summary>
    /// Plain holder for one realm's key, issuer and audience, and the validator fills two of these
    /// in its constructor.
    /// </summary>
    public class TokenValidationParameters
    {
        public RSACryptoServiceProvider IssuerSigningKey { get; set; }
        public string ValidIssuer { get; set; }
        public string ValidAudience { get; set; }
    }

    public class WebRequestsValidator : IJwtHttpRequestValidator
    {
        private readonly JwtSecurityTokenHandler _jwtSecurityTokenHandler = new JwtSecurityTokenHandler();
        private readonly TokenValidationParameters _webTokenValidationParameters;
        private readonly TokenValidationParameters _terminalTokenValidationParameters;

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public WebRequestsValidator(IKeyCloakConfigReader config)
        {
            var webRsa = CreateRsa(config.WebConfig);
            _webTokenValidationParameters = new TokenValidationParameters
            {
                IssuerSigningKey = webRsa,
                ValidIssuer = config.WebConfig.Issuer,
                ValidAudience = config.WebConfig.Resource
            };            
            var terminalRsa = CreateRsa(config.TerminalConfig);
            _terminalTokenValidationParameters = new TokenValidationParameters
            {
                IssuerSigningKey = terminalRsa,
                ValidIssuer = config.TerminalConfig.Issuer,
                ValidAudience = config.TerminalConfig.Resource
            };
        }

        public bool ValidateWeb(string str, out JwtSecurityToken token)
        {
            if (String.IsNullOrEmpty(str))
            {
                Logger.Trace("Empty web JWT string can't be validated");
                token = null;
                return false;
            }
            return Validate(str, _webTokenValidationParameters, out token);
        }

        public bool ValidateTerminal(string str, out JwtSecurityToken token)
        {
            if (String.IsNullOrEmpty(str))
            {
                Logger.Trace("Empty terminal JWT string can't be validated");
                token = null;
                return false;
            }
            return Validate(str, _terminalTokenValidationParameters, out token, RevokeTime);
        }

        /// <summary>
        /// This value is read on every terminal validation, so a new value applies from the next
        /// call on, and web validation never uses it.
        /// </summary>
        public DateTime? RevokeTime { get; set; }

        private bool Validate(string str, TokenValidationParameters parameters, out JwtSecurityToken token, DateTime? revokeTime = null)
        {
            // Replace removes every occurrence and is case-sensitive, so a "Bearer " prefix with a
            // capital B stays in the string and is passed on.
            var clean = str.Replace("bearer ", "").Replace("bearer+", "");
            try
            {
                _jwtSecurityTokenHandler.ValidateToken(clean, parameters, out token, revokeTime);
                return true;
            }
            catch (IntegrityException ex)
            {
                // A bad signature is logged at Debug, while other validation failures and
                // unexpected exceptions are logged at Trace. Every path sets token to null and
                // returns false instead of throwing.
                Logger.Debug(ex, "{0} has invalid signature", clean);
                token = null;
                return false;
            }
            catch (TokenValidationException ex)
            {
                Logger.Trace(ex);
                token = null;
                return false;
            }
            catch (Exception ex)
            {
                Logger.Trace(ex, "{0} is not a jwt token", clean);
                token = null;
                return false;
            }
        }

        public static RSACryptoServiceProvider CreateRsa(KeycloakConfig config)
        {
            // The decoded key must be an RSA key, because any other kind makes the cast throw,
            // which fails the constructor.
            var rsaKey = (RsaKeyParameters)PublicKeyFactory.CreateKey(Base64.Decode(config.RealmPublicKey));

            var rsa = new RSACryptoServiceProvider();
            var rsaParams = ToRSAParameters(rsaKey);
            rsa.ImportParameters(rsaParams);
            return rsa;
        }

        private static RSAParameters ToRSAParameters(RsaKeyParameters rsaKey)
        {
            var rsaParams = new RSAParameters();
            // ToByteArrayUnsigned drops the sign byte and gives the big-endian magnitude that
            // RSAParameters expects.
            rsaParams.Modulus = rsaKey.Modulus.ToByteArrayUnsigned();
            if (rsaKey.IsPrivate)
            {
                // For a private key the exponent is the private exponent D, padded to the modulus
                // length, while a public key keeps its public exponent unpadded.
                rsaParams.D = ConvertRSAParametersField(rsaKey.Exponent, rsaParams.Modulus.Length);
            }
            else
            {
                rsaParams.Exponent = rsaKey.Exponent.ToByteArrayUnsigned();
            }
            return rsaParams;
        }

        private static byte[] ConvertRSAParametersField(Org.BouncyCastle.Math.BigInteger n, int size)
        {
            var bs = n.ToByteArrayUnsigned();

            if (bs.Length == size)
            {
                return bs;
            }
            if (bs.Length > size)
            {
                throw new ArgumentException("Specified size too small", "size");
            }

            // Pads with zeros on the left. A 255-byte value for a 256-byte modulus is copied to
            // offset 1 and leaves byte 0 as zero, and a value longer than size has already thrown
            // above.
            var padded = new byte[size];
            Array.Copy(bs, 0, padded, size - bs.Length, bs.Length);
            return padded;
        }
    }
}
