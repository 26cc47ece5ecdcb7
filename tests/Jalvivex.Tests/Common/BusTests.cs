/*
 * Checks that SimpleBus delivers a sent message only to subscribers whose header predicate matches
 * the target, and that unsubscribing takes the same handler and predicate instances used to
 * subscribe.
 */
using System.Collections.Generic;
using Jalvivex.Common.Transport.Bus;
using Jalvivex.Common.Transport.Tcp.Messages;
using Xunit;

namespace Jalvivex.Tests.Common
{
	public class BusTests
	{
		[Fact]
		public void BusDeliversOnlyToSubscribersWhosePredicateMatches()
		{
			IBus bus = new SimpleBus();
			var got = new List<string>();
			BusMessageHandler<HeartBeatMessage> toA = (m, h) => got.Add("a");
			BusMessageHandler<HeartBeatMessage> toB = (m, h) => got.Add("b");
			System.Predicate<IDictionary<string, string[]>> isA = h => h.IsTo("a");
			bus.Subscribe(toA, isA);
			bus.Subscribe(toB, h => h.IsTo("b"));

			bus.SendTo(new HeartBeatMessage(), "a");
			Assert.Equal(new[] { "a" }, got);

			// The handler and predicate objects passed here are the very ones used to subscribe,
			// which is why the predicate is held in a variable.
			Assert.True(bus.Unsubscribe(toA, isA));
			bus.SendTo(new HeartBeatMessage(), "a");
			bus.SendTo(new HeartBeatMessage(), "b");
			Assert.Equal(new[] { "a", "b" }, got);
		}
	}
}
