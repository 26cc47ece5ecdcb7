/*
 * Drives ServerProxy with a fake channel and a SimpleBus. Messages sent on the bus to the
 * channel's name are serialized into the channel's Log, and bytes raised through the fake's
 * Receive are deserialized and published on the bus. Channel state changes also become bus
 * messages, and control messages addressed to the channel open, close, reconnect, rename or
 * reconfigure it. The proxy picks which of its two serializers to use from the channel's
 * UseBigEndian flag. Each test builds the proxy before raising anything, calls Record for the
 * types it checks, and reads the published list and the Log in call order.
 */
using System.Collections.Generic;
using Jalvivex.Common.Transport.Bus;
using Jalvivex.Common.Transport.Bus.ChannelProxy;
using Jalvivex.Common.Transport.Bus.ChannelProxy.Messages;
using Jalvivex.Common.Transport.Bus.ChannelProxy.Serializers.Protobuf;
using Jalvivex.Common.Transport.Channels;
using Jalvivex.Common.Transport.Interface;
using Jalvivex.Common.Transport.Interface.Util;
using Jalvivex.Common.Transport.Tcp.Messages;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Transport.Tcp.Messages.Meta;
using Xunit;

#pragma warning disable CS0067 // events of the channel that the proxy never uses

namespace Jalvivex.Tests.Common
{
	/// <summary>ServerProxy between the bus and a channel, with the serializers ClientApiInstaller gives it.</summary>
	public class ServerProxyTests
	{
		/// <summary>
		/// Test double for the proxy's channel. Outgoing calls are appended to Log in call order.
		/// Receive and Change raise the named events without a null check, so they throw
		/// NullReferenceException unless a ServerProxy has subscribed first. State reports
		/// Connected whatever was called.
		/// </summary>
		private class Channel : INamedStandaloneChannel
		{
			/// <summary>
			/// Holds sent frames as byte arrays, and Open, Close and Reconnect as the strings open,
			/// close and reconnect, so index 0 is a test's first send.
			/// </summary>
			public readonly List<object> Log = new List<object>();
			public string Name { get; set; } = "srv";
			public bool UseBigEndian { get; set; }
			public string ConnectHost { get; set; }
			public int ConnectPort { get; set; }
			public bool AutoReconnect { get; set; }
			public event HandleNamedChannelMessageDelegate MessageReceivedNamed;
			public event HandleNamedChannelStateChangeDelegate StateChangedNamed;
			public event ConnectionNameChangedDelegate NameChanged;
			public event HandleChannelMessageDelegate MessageReceived;
			public event HandleChannelStateChangeDelegate StateChanged;
			public void Receive(byte[] message) => MessageReceivedNamed(this, message);
			public void Change(ChannelState from, ChannelState to) => StateChangedNamed(this, from, to);
			public void Send(byte[] msg) => Log.Add(msg);
			public void Send(byte[] msg, string qosId) => Log.Add(msg);
			public void Open() => Log.Add("open");
			public void Close() => Log.Add("close");
			public void Reconnect() => Log.Add("reconnect");
			public void SetUseBigEndian(bool useBigEndian) => UseBigEndian = useBigEndian;
			public void Dispose() { }
			public ChannelState State => ChannelState.Connected;
			public string Ip => null;
			public int Port => 0;
			public int CurrentReceiveQueueLength => 0;
			public int CurrentSendQueueLength => 0;
			public long CurrentReceiveQueueSize => 0;
			public long CurrentSendQueueSize => 0;
			public int PeakReceiveQueueLength => 0;
			public int PeakSendQueueLength => 0;
			public long BytesSent => 0;
			public long BytesReceived => 0;
			public int MaxReceiveQueueLength { get; set; }
			public long MaxIncomingMessageLength { get; set; }
			public ReceiveQueueOverflowBehavior ReceiveQueueOverflowBehavior { get; set; }
			public int MaxSendQueueLength { get; set; }
			public SendQueueOverflowBehavior SendQueueOverflowBehavior { get; set; }
		}

		/// <summary>
		/// One serializer of each byte order, shared by every test. The proxy gets both and uses
		/// one, while the tests use them directly to build incoming frames and decode sent ones.
		/// </summary>
		private static readonly ProtoBufLittleEndianSerializer<MessageType> little = new ProtoBufLittleEndianSerializer<MessageType>(new DefaultConvertor(), true);
		private static readonly ProtoBufBigEndianSerializer<MessageType> big = new ProtoBufBigEndianSerializer<MessageType>(new DefaultConvertor(), true);

		private readonly IBus bus = new SimpleBus();
		/// <summary>
		/// Each message published on the bus for a recorded type, with its headers, in publishing
		/// order.
		/// </summary>
		private readonly List<(object Message, IDictionary<string, string[]> Headers)> published = new List<(object, IDictionary<string, string[]>)>();

		/// <summary>
		/// The header filter records only messages whose headers say they come from srv.
		/// </summary>
		private void Record<T>() where T : class => bus.Subscribe<T>((m, h) => published.Add((m, h)), h => h.IsFrom("srv"));

		[Fact]
		public void ProxySendsRegisteredMessagesAndPublishesWhatArrives()
		{
			var channel = new Channel();
			var proxy = new ServerProxy(channel, bus, little, big);
			// Only HeartBeatMessage is registered, so it is the one bus type the proxy forwards to
			// the channel.
			proxy.Register<HeartBeatMessage>();
			Record<Order>();
			Record<ConnectedMessage>();

			var heartbeat = new HeartBeatMessage { ClientDateTime = new System.DateTime(2024, 1, 2) };
			bus.SendTo(heartbeat, "srv");
			bus.SendTo(new HeartBeatMessage(), "other");
			bus.SendTo(new ServerTimeMessage(), "srv");
			// Of the three sends only the first reaches the channel: the second is addressed to
			// another name and ServerTimeMessage is not registered. Decoding the single frame with
			// little returns the sent ClientDateTime, so the default byte order is little-endian.
			Assert.Equal(heartbeat.ClientDateTime, ((HeartBeatMessage)little.Deserialize((byte[])Assert.Single(channel.Log))).ClientDateTime);

			channel.Receive(little.Serialize(new Order { Id = "o1", Symbol = "AAPL~US", TraderId = "t1" }));
			// These bytes must add nothing to published, which Assert.Single below checks together
			// with the order.
			channel.Receive(new byte[] { 0x7F, 0x7F, 1 });
			var (message, headers) = Assert.Single(published);
			Assert.Equal("o1", Assert.IsType<Order>(message).Id);
			// The headers are expected to mark the US market and trader t1, the values set on the
			// order.
			Assert.True(headers.IsMarket(Jalvivex.Config.Enums.MajorMarkets.USMARKET) && headers.IsTrader("t1"));

			// Entering Connected is published as a ConnectedMessage, recorded after the order at
			// index 1.
			channel.Change(ChannelState.Connecting, ChannelState.Connected);
			Assert.IsType<ConnectedMessage>(published[1].Message);

			bus.SendTo(new ReconnectChannelMessage(), "srv");
			bus.SendTo(new EnableChannelReconnectMessage(), "srv");
			bus.SendTo(new ReconnectChannelMessage(), "srv");
			// Index 0 is the heartbeat frame; after the three control messages the next three
			// entries must be close, open and reconnect, in that order.
			Assert.Equal(new object[] { "close", "open", "reconnect" }, channel.Log.GetRange(1, 3));

			bus.SendTo(new RenameChannelMessage("srv", "srv2"), "srv");
			// Addressed to the new name, so it reaches the channel only if the rename took effect
			// in the proxy's routing; true is expected to end up in UseBigEndian.
			bus.SendTo(new ChangeChannelParametersMessage("host", 5000, true), "srv2");
			Assert.Equal(("srv2", "host", 5000, true), (channel.Name, channel.ConnectHost, channel.ConnectPort, channel.UseBigEndian));
		}

		[Fact]
		public void BigEndianChannelGetsTheBigEndianSerializer()
		{
			// UseBigEndian is set before the proxy is built, so the proxy chooses big at
			// construction.
			var channel = new Channel { UseBigEndian = true };
			new ServerProxy(channel, bus, little, big).Register<HeartBeatMessage>();
			Record<MarketPrint>();

			bus.SendTo(new HeartBeatMessage(), "srv");
			// The sent frame must begin with byte 0 and then the HeartBeat type code; [..2] takes
			// those first two bytes.
			Assert.Equal(new byte[] { 0, (byte)MessageType.HeartBeat }, ((byte[])channel.Log[0])[..2]);
			// A frame made by big decodes, so reads use the big-endian serializer too.
			channel.Receive(big.Serialize(new MarketPrint { Symbol = "AAPL~US", Price = 1.5 }));
			Assert.Equal(1.5, Assert.IsType<MarketPrint>(Assert.Single(published).Message).Price);
		}

		[Fact]
		public void ProxyFollowsTheByteOrderSetByChangeChannelParameters()
		{
			var channel = new Channel();
			new ServerProxy(channel, bus, little, big).Register<HeartBeatMessage>();
			Record<MarketPrint>();

			// The channel starts little-endian; after this message both the send and the read
			// below must use big, as in the previous test.
			bus.SendTo(new ChangeChannelParametersMessage("host", 5000, true), "srv");
			bus.SendTo(new HeartBeatMessage(), "srv");
			Assert.Equal(new byte[] { 0, (byte)MessageType.HeartBeat }, ((byte[])channel.Log[0])[..2]);
			channel.Receive(big.Serialize(new MarketPrint { Symbol = "AAPL~US", Price = 1.5 }));
			Assert.Equal(1.5, Assert.IsType<MarketPrint>(Assert.Single(published).Message).Price);
		}
	}
}
