using System;
using System.Threading;

namespace Jalvivex.Common.Threading
{
	/// <summary>
	/// Cancels the wrapped token source when disposed.
	/// </summary>
	public class DisposableCancellationTokenSourceAdapter : IDisposable
	{
		private readonly CancellationTokenSource tokenSource;

		public DisposableCancellationTokenSourceAdapter(CancellationTokenSource tokenSource)
		{
			this.tokenSource = tokenSource;
		}

		public void Dispose() => this.tokenSource.Cancel();
	}
}
