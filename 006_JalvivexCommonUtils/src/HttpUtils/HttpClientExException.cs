/*
 * Exception for failed outgoing requests that puts the URL in its message along with either the
 * underlying exception or the timeout that ran out.
 */
using System;

namespace Jalvivex.Common.Utils.HttpUtils
{
	public class HttpClientExException : Exception
	{
		public HttpClientExException(string url, string message, Exception innerException) : base($"Fail to send request to [{url}]: {message}", innerException) { }

		public HttpClientExException(string url, string message, TimeSpan timeout) : base($"Fail to send request to [{url}] within {timeout}: {message}") { }
	}
}
