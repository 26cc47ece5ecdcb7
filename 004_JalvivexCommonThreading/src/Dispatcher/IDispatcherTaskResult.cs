/*
 * Exposes the outcome of a delegate passed to RunOnDispatcher.
 */
namespace Jalvivex.Common.Threading.Dispatcher
{
	public interface IDispatcherTaskResult
	{
		DispatcherTaskStatus Status
		{
			get;
		}
	}
}
