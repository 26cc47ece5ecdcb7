using System;
using System.Collections.Concurrent;
using System.Threading;
using Jalvivex.Common.Service.HeartBeat;
using Jalvivex.Common.Transport.Bus;
using Jalvivex.Common.Transport.Bus.ChannelProxy.Messages;
using Jalvivex.Common.Transport.Tcp.Messages;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Utils;
using Xunit;

namespace Jalvivex.Tests.Common
{
	public class RuleTests
	{
		[Fact]
		public void OrderStatusOnlyMovesForwardAndNeverLeavesAFinalStatus()
		{
			var order = new Order { Id = "o1", Status = OrderStatus.New };
			Assert.True(order.TryUpdateStatus(OrderStatus.PartiallyFilled));
			Assert.False(order.TryUpdateStatus(OrderStatus.New));
			Assert.True(order.TryUpdateStatus(OrderStatus.PendingCancel));
			Assert.False(order.TryUpdateStatus(OrderStatus.Filled));
			Assert.Equal(OrderStatus.PendingCancel, order.Status);

			var reject = new OrderStatusUpdate { OrderId = "o1", NewStatus = OrderStatus.Rejected, RejectReason = RejectReasons.InvalidQuantity, RejectMessage = Strings.T("Too many") };
			Assert.True(order.TryUpdateStatus(reject));
			Assert.Equal((RejectReasons.InvalidQuantity, reject.RejectMessage), (order.RejectReason, order.RejectMessage));
			Assert.False(order.TryUpdateStatus(new OrderStatusUpdate { OrderId = "o1", NewStatus = OrderStatus.Canceled }));
			Assert.Throws<ArgumentException>(() => order.TryUpdateStatus(new OrderStatusUpdate { OrderId = "o2", NewStatus = OrderStatus.Canceled }));
		}

		[Fact]
		public void EverySegmentIdMapsBackToItsMarketAndMode()
		{
			foreach (var market in MarketsUtils.ActiveMarkets)
				foreach (var mode in new[] { TradingMode.RealMoney, TradingMode.Simulation })
				{
					var segment = market.ToTradingMarket(mode).ToGuid();
					Assert.Equal((market, mode), (segment.ToMajorMarket(), segment.ToTradingMode()));
				}
			Assert.Throws<InvalidOperationException>(() => Guid.NewGuid().ToMajorMarket());
		}

		private class HeartBeatConfig : IHeartBeatConfig
		{
			public TimeSpan HeartbeatTimeout => TimeSpan.FromMilliseconds(100);
		}

		[Fact]
		public void HeartbeatGoesOutOnStartAndASilentServerIsReconnected()
		{
			var bus = new SimpleBus();
			var heartbeats = new BlockingCollection<HeartBeatMessage>();
			var reconnect = new ManualResetEventSlim();
			bus.Subscribe<HeartBeatMessage>((m, h) => heartbeats.Add(m), h => h.IsTo("srv"));
			bus.Subscribe<ReconnectChannelMessage>((m, h) => reconnect.Set(), h => h.IsTo("srv"));

			using (var service = new HeartBeatService(bus, new HeartBeatConfig()))
			{
				service.AddServer("srv");
				service.Start();
				Assert.True(heartbeats.TryTake(out _, 5000));
				Assert.True(reconnect.Wait(5000));
			}
		}
	}
}
