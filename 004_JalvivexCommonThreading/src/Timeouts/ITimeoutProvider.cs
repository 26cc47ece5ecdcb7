using System;

namespace Jalvivex.Common.Threading.Timeouts
{
	/// <summary>
	/// Defines common methods for asynchronous timeout providers.
	/// </summary>
	public interface ITimeoutProvider
	{
		/// <summary>
		/// Cancels certain timeout specifying its identifier.
		/// </summary>
		/// <param name="timeoutId">The identifier of the timeout.</param>
		bool CancelTimeout(Guid timeoutId);

		/// <summary>
		/// Requests the timeout provider to execute specified action after specified duration.
		/// </summary>
		/// <param name="timeoutId">The timeout identifier.</param>
		/// <param name="timeout">The duration for the timeout.</param>
		/// <param name="timeoutHandler">The action to execute after the timeout.</param>
		bool RequestTimeout(Guid timeoutId, TimeSpan timeout, Action<Guid> timeoutHandler);
	}
}
