/*
 * Event data carrying a single Execution, passed through as given with no null check.
 */
using System;
using Jalvivex.Common.Transport.Tcp.Messages.Data;

namespace Jalvivex.ClientApi.Exec.Events
{
	public class OrderExecutionArrivedEventArgs : EventArgs
	{
		private readonly Execution execution;

		public OrderExecutionArrivedEventArgs(Execution execution)
		{
			this.execution = execution;
		}

		public Execution Execution
		{
			get { return execution; }
		}
	}
}
