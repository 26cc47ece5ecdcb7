/*
 * Tracks one pending schedule request: its id, the UTC range asked for, and a manual-reset event
 * the cache sets once the response is stored, which then stays signalled for every waiter.
 */
using System;
using System.Threading;

namespace Jalvivex.ClientApi.Data.MarketSchedule.Cache
{
	internal class MarketScheduleRequestDetails
	{
		private readonly Guid id;
		private readonly DateTime from;
		private readonly DateTime to;
		private readonly ManualResetEvent completionHandle = new ManualResetEvent(false);

		public MarketScheduleRequestDetails(Guid id, DateTime from, DateTime to)
		{
			this.id = id;
			this.from = from;
			this.to = to;
		}

		public Guid Id => id;
		public DateTime From => from;
		public DateTime To => to;
		public ManualResetEvent CompletionHandle => completionHandle;
	}
}
