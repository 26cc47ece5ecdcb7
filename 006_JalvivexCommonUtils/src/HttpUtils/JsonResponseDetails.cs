/*
 * Bundles a response with its URL and request text for logging.
 */
using System.Net.Http;

namespace Jalvivex.Common.Utils.HttpUtils
{
	public class JsonResponseDetails
	{
		public JsonResponseDetails(HttpResponseMessage response, string url, string request)
		{
			Response = response;
			Url = url;
			Request = request;
		}

		public HttpResponseMessage Response { get; }
		public string Url { get; }
		public string Request { get; }

		/// <summary>
		/// Reads the body synchronously on every call, and a null Content prints as empty
		/// backticks.
		/// </summary>
		public override string ToString() =>
				$"Url: {Url}, StatusCode: {Response.StatusCode}, ReasonPhrase: {Response.ReasonPhrase}, ResponseContent: `{Response.Content?.ReadAsStringAsync().Result}`, Request: `{Request}`";
	}
}
