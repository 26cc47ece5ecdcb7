/*
 * Exception type that carries only a message, with no inner exception.
 */
using System;

namespace Jalvivex.Common.Utils.JwtAuthorization
{
	public class TokenValidationException : Exception
	{
		public TokenValidationException(string message) : base(message)
		{ }
	}
}
