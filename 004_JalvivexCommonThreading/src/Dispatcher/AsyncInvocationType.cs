/*
 * Selects whether RunOnDispatcher waits for a delegate or only queues it.
 */
namespace Jalvivex.Common.Threading.Dispatcher
{
	public enum AsyncInvocationType
	{
		Synchronous,
		[System.Obsolete("Using this invocation type may lead to out-of-order action execution.")]
		AsyncIfRequired,
		Asynchronous
	}
}
