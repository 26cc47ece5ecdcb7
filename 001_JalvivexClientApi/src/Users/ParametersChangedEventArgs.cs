/*
 * Event data for a changed parameter set, carrying a segment, market and login key together with
 * the new parameters. The first two constructors only build the SegmentMarketAndLogin key and
 * chain to the third.
 */
using System;
using Jalvivex.Common.Domain;
using Jalvivex.Common.Transport.Tcp.Messages;
using Jalvivex.Common.Utils;

namespace Jalvivex.ClientApi.Users
{
	public class ParametersChangedEventArgs<TParameter> : EventArgs
	{
		/// <summary>
		/// Derives both the segment id and the major market from the single trading market value.
		/// </summary>
		public ParametersChangedEventArgs(TradingMarkets tradingMarket, string login, TParameter parameters)
			: this(new SegmentMarketAndLogin(tradingMarket.ToGuid(), tradingMarket.ToMajorMarket(), login), parameters)
		{
		}

		public ParametersChangedEventArgs(Guid segmentId, Config.Enums.MajorMarkets market, string login, TParameter parameters)
			: this(new SegmentMarketAndLogin(segmentId, market, login), parameters)
		{
		}

		public ParametersChangedEventArgs(SegmentMarketAndLogin key, TParameter parameters)
		{
			Key = key;
			Parameters = parameters;
		}

		public SegmentMarketAndLogin Key { get; }

		public TParameter Parameters { get; }
	}
}
