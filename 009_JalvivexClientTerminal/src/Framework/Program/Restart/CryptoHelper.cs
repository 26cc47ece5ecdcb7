/*
 * Converts a string to Base64 ciphertext with Rijndael and back. Both methods build the key and IV
 * the same way, so Decrypt reverses Encrypt. The 16-byte key comes from a fixed static string
 * through PasswordDeriveBytes with no salt, so it is the same on every run. Neither method throws:
 * any exception, such as bad Base64 input, is logged and an empty string is returned.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using NLog;
using Logger = NLog.Logger;

namespace Jalvivex.ClientTerminal.Framework.Program.Restart
{
	public static class CryptoHelper
	{
		static string _key = "<ENCRYPTION_KEY>";
		static readonly Logger Logger = LogManager.GetCurrentClassLogger();

		public static string Encrypt(string value)
		{
			var encrypted = string.Empty;

			try
			{
				var passwordBytes = Encoding.UTF8.GetBytes(value);
				var rijndael = Rijndael.Create();

				rijndael.Key = new PasswordDeriveBytes(_key, null).GetBytes(16);
				rijndael.IV = new byte[16];
				var encryptor = rijndael.CreateEncryptor();
				var memoryStream = new MemoryStream();
				var cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write);

				cryptoStream.Write(passwordBytes, 0, passwordBytes.Length);
				cryptoStream.FlushFinalBlock();
				encrypted = Convert.ToBase64String(memoryStream.ToArray());
			}
			catch (Exception ex)
			{
				Logger.Error(ex, "Error while encryption!");
			}
			return encrypted;
		}

		public static string Decrypt(string encrypted)
		{
			var decrypted = string.Empty;

			try
			{
				var rijndael = Rijndael.Create();
				rijndael.Key = new PasswordDeriveBytes(_key, null).GetBytes(16);
				rijndael.IV = new byte[16];

				var decryptor = rijndael.CreateDecryptor();
				var memoryStream = new MemoryStream(Convert.FromBase64String(encrypted));
				var cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read);

				// StreamReader decodes as UTF-8 by default, which matches the encoding Encrypt
				// used for the plaintext.
				decrypted = new StreamReader(cryptoStream).ReadToEnd();
			}
			catch (Exception ex)
			{
				Logger.Error(ex, "Error while login and password decryption!");
			}
			return decrypted;
		}
	}
}
