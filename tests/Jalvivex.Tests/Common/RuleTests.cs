/*
 * Checks shared domain rules: order status transitions, merging of level 2 update batches,
 * per-market money rounding, segment id mapping, the heartbeat service and named sequencers. Each
 * test works on fresh objects. The two step classes differ only in the sequence name on their
 * PartOfSequence attribute.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Jalvivex.Common.Domain;
using Jalvivex.Common.Sequencing;
using Jalvivex.Common.Service.HeartBeat;
using Jalvivex.Common.Transport.Bus;
using Jalvivex.Common.Transport.Bus.ChannelProxy.Messages;
using Jalvivex.Common.Transport.Tcp;
using Jalvivex.Common.Transport.Tcp.Messages;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Utils;
using Jalvivex.Config.Enums;
using Xunit;

namespace Jalvivex.Tests.Common
{
	public class RuleTests
	{
		[Fact]
		public void OrderStatusOnlyMovesForwardAndNeverLeavesAFinalStatus()
		{
			// Trace: New to PartiallyFilled is allowed and the move back to New is refused.
			// PendingCancel is then allowed, but Filled from PendingCancel is refused, which
			// leaves PendingCancel in place.
			var order = new Order { Id = "o1", Status = OrderStatus.New };
			Assert.True(order.TryUpdateStatus(OrderStatus.PartiallyFilled));
			Assert.False(order.TryUpdateStatus(OrderStatus.New));
			Assert.True(order.TryUpdateStatus(OrderStatus.PendingCancel));
			Assert.False(order.TryUpdateStatus(OrderStatus.Filled));
			Assert.Equal(OrderStatus.PendingCancel, order.Status);

			var reject = new OrderStatusUpdate { OrderId = "o1", NewStatus = OrderStatus.Rejected, RejectReason = RejectReasons.InvalidQuantity, RejectMessage = Strings.T("Too many") };
			// A rejection is accepted from PendingCancel and copies the reject reason and message
			// onto the order.
			Assert.True(order.TryUpdateStatus(reject));
			Assert.Equal((RejectReasons.InvalidQuantity, reject.RejectMessage), (order.RejectReason, order.RejectMessage));
			// Rejected is final, so a later Canceled is refused. An update carrying another order
			// id is an argument error rather than a refusal.
			Assert.False(order.TryUpdateStatus(new OrderStatusUpdate { OrderId = "o1", NewStatus = OrderStatus.Canceled }));
			Assert.Throws<ArgumentException>(() => order.TryUpdateStatus(new OrderStatusUpdate { OrderId = "o2", NewStatus = OrderStatus.Canceled }));

			// a partial fill may still be filled or canceled, but not expire
			Assert.True(OrderStatus.PartiallyFilled.IsStatusChangeAllowed(OrderStatus.Filled));
			Assert.False(OrderStatus.PartiallyFilled.IsStatusChangeAllowed(OrderStatus.Expired));
		}

		private static L2QuoteUpdatePart Part(bool bid, int index, double price) =>
			new L2QuoteUpdatePart { IsBid = bid, Index = index, HalfQuote = new PriceSizeTime { Price = price, Size = 100 } };

		private static L2QuoteUpdateCache Cache(string symbol, Exchange feed, params L2QuoteUpdatePart[] parts) =>
			new L2QuoteUpdateCache { Symbol = symbol, Feed = feed, Updates = parts.ToList() };

		[Fact]
		public void L2UpdateCacheMergeKeepsTheLatestLevelPerSideAndIndex()
		{
			var cache = Cache("AAPL~US", Exchange.A, Part(true, 0, 10.0), Part(false, 0, 10.2));
			// Merge replaces the entry with the same side and index in place and adds new entries
			// at the end. The row 0 ask goes from 10.2 to 10.1, the row 0 bid keeps 10, and the
			// row 1 bid is added last.
			cache.Merge(Cache("AAPL~US", Exchange.A, Part(false, 0, 10.1), Part(true, 1, 9.9)));

			Assert.Equal(new[] { "True0:10", "False0:10.1", "True1:9.9" },
				cache.Updates.Select(u => FormattableString.Invariant($"{u.IsBid}{u.Index}:{u.HalfQuote.Price}")));
			// Batches for another symbol or another feed cannot be merged.
			Assert.Throws<ArgumentException>(() => cache.Merge(Cache("MSFT~US", Exchange.A)));
			Assert.Throws<ArgumentException>(() => cache.Merge(Cache("AAPL~US", Exchange.BMF)));
		}

		[Fact]
		public void MoneyIsRoundedPerMarketAndNeverMixesMarkets()
		{
			// UTEX amounts keep eight decimals and US amounts six, so 1.123456789 becomes
			// 1.12345679 and 1.123457.
			Assert.Equal(1.12345679, new Money(1.123456789, MajorMarkets.UTEX).Value);
			Assert.Equal(1.123457, 1.123456789.ToMoney("AAPL~US").Value);
			// Plain double addition gives 0.30000000000000004, so the sum matches 0.3 only through
			// Money's rounding.
			Assert.Equal(new Money(0.3, MajorMarkets.USMARKET), new Money(0.1, MajorMarkets.USMARKET) + new Money(0.2, MajorMarkets.USMARKET));
			// Equal values in different markets are unequal money, and arithmetic across markets
			// throws.
			Assert.NotEqual(new Money(1, MajorMarkets.USMARKET), new Money(1, MajorMarkets.USUSDT));
			Assert.ThrowsAny<Exception>(() => new Money(1, MajorMarkets.USMARKET) - new Money(1, MajorMarkets.UTEX));
		}

		[Fact]
		public void EverySegmentIdMapsBackToItsMarketAndMode()
		{
			// Round trip for every active market in both modes: market and mode go to a segment
			// guid and back.
			foreach (var market in MarketsUtils.ActiveMarkets)
				foreach (var mode in new[] { TradingMode.RealMoney, TradingMode.Simulation })
				{
					var segment = market.ToTradingMarket(mode).ToGuid();
					Assert.Equal((market, mode), (segment.ToMajorMarket(), segment.ToTradingMode()));
				}
			// A random guid is no segment and maps to no market.
			Assert.Throws<InvalidOperationException>(() => Guid.NewGuid().ToMajorMarket());
		}

		private class HeartBeatConfig : IHeartBeatConfig
		{
			/// <summary>
			/// The 100 ms timeout makes the service give up on a silent server quickly.
			/// </summary>
			public TimeSpan HeartbeatTimeout => TimeSpan.FromMilliseconds(100);
		}

		[Fact]
		public void HeartbeatGoesOutOnStartAndASilentServerIsReconnected()
		{
			var bus = new SimpleBus();
			var heartbeats = new BlockingCollection<HeartBeatMessage>();
			var reconnect = new ManualResetEventSlim();
			// Both handlers see only messages addressed to srv. Nothing answers the heartbeats, so
			// the server stays silent.
			bus.Subscribe<HeartBeatMessage>((m, h) => heartbeats.Add(m), h => h.IsTo("srv"));
			bus.Subscribe<ReconnectChannelMessage>((m, h) => reconnect.Set(), h => h.IsTo("srv"));

			using (var service = new HeartBeatService(bus, new HeartBeatConfig()))
			{
				service.AddServer("srv");
				service.Start();
				Assert.True(heartbeats.TryTake(out _, 20000));
				Assert.True(reconnect.Wait(20000));
			}
		}

		[PartOfSequence("s")]
		private class Step : IWorkFinishedHandleProvider
		{
			public ManualResetEvent WorkFinishedEvent { get; } = new ManualResetEvent(false);
		}

		[PartOfSequence("other")]
		private class OtherStep : IWorkFinishedHandleProvider
		{
			public ManualResetEvent WorkFinishedEvent { get; } = new ManualResetEvent(false);
		}

		[Fact]
		public void SequenceRunsOnceEveryStepOfItsNameHasFinished()
		{
			var first = new Step();
			var second = new Step();
			var other = new OtherStep();
			var ran = new ManualResetEventSlim();
			// Only first and second carry the sequence name s; other is passed in but plays no
			// part.
			var sequencer = new NamedSequencer("s", ran.Set, first, second, other);

			first.WorkFinishedEvent.Set();
			// After one of the two steps has finished, the action has still not run 100 ms later.
			Assert.False(ran.Wait(100));
			second.WorkFinishedEvent.Set();
			Assert.True(sequencer.Join(20000));
			Assert.Equal(SequencerState.Completed, sequencer.State);
			// A sequencer given no step of its own name is rejected.
			Assert.Throws<ArgumentException>(() => new NamedSequencer("s", ran.Set, other));
		}

		[Fact]
		public void ASequenceOfMoreStepsThanOneWaitCanTakeEndsFailed()
		{
			// 65 steps is one more than the 64 handles a single WaitHandle wait accepts. None of
			// them is ever set, yet Join returns because the sequencer ends in Failed.
			var steps = Enumerable.Range(0, 65).Select(_ => new Step()).ToArray();
			var sequencer = new NamedSequencer("s", () => { }, steps);

			Assert.True(sequencer.Join(20000));
			Assert.Equal(SequencerState.Failed, sequencer.State);
		}
	}
}
