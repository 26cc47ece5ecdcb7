/*
 * Event data carrying an order through its read-only interface, set once in the constructor.
 */
using System;
using Jalvivex.Common.Transport.Tcp.Messages.Data;

namespace Jalvivex.ClientApi.Exec.Events
{
	public class OrderUpdatedEventArgs : EventArgs
	{
		public OrderUpdatedEventArgs(IReadonlyOrder order)
		{
			Order = order;
		}

		public IReadonlyOrder Order { get; }
	}
}
