/*
 * Event data for a reset of executions on one major market, naming the affected traders by id; the
 * set is held by reference, so later changes to it show through.
 */
using System;
using System.Collections.Generic;
using Jalvivex.Config.Enums;

namespace Jalvivex.ClientApi.Exec.Events
{
	public class ExecutionResetEventArgs : EventArgs
	{
		private readonly MajorMarkets market;
		private readonly ISet<string> loweredTraderIds;

		public ExecutionResetEventArgs(MajorMarkets market, ISet<string> loweredTraderIds)
		{
			this.market = market;
			this.loweredTraderIds = loweredTraderIds;
		}

		public MajorMarkets Market
		{
			get { return market; }
		}

		public ISet<string> LoweredTraderIds
		{
			get { return loweredTraderIds; }
		}
	}
}
