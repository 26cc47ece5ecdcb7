/*
 * Outcomes a dispatcher task result reports, such as refusal or timeout.
 */
namespace Jalvivex.Common.Threading.Dispatcher
{
	public enum DispatcherTaskStatus
	{
		None,
		Started,
		Executed,
		Refused,
		Timeout
	}
}
