namespace Jalvivex.Common.Utils.HttpUtils
{
	public interface IHttpClientEx
	{
	}

	/// <summary>
	/// The terminal's HTTP client, registered with its User-Agent; no caller sends through it.
	/// </summary>
	public class HttpClientEx : IHttpClientEx
	{
	}
}
