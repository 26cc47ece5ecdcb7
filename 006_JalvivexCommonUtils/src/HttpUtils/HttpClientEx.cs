using System;
using System.Net.Http;

namespace Jalvivex.Common.Utils.HttpUtils
{
	public interface IHttpClientEx
	{
	}

	/// <summary>
	/// HTTP client that names the terminal in its User-Agent header.
	/// </summary>
	public class HttpClientEx : IHttpClientEx, IDisposable
	{
		private readonly HttpClient client = new HttpClient();

		public HttpClientEx(string userAgentHeader)
		{
			client.DefaultRequestHeaders.TryAddWithoutValidation("User-Agent", userAgentHeader);
		}

		public void Dispose() => client.Dispose();
	}
}
