/*
 * Exercises the TCP transport at two levels. Connect starts a NamedServerSocketWrapper on a free
 * loopback port and opens a settings-driven client to it, returning both ends and the client's
 * config. The first two tests send length-prefixed packets both ways in either byte order and
 * close one side. The later tests run NamedSocketChannel over FedSocket, which feeds it prepared
 * frames without a network, to check delivery across a socket swap, and drive StreamTokenizer
 * directly with split and oversized input. The socket-based tests wait at most Wait for events
 * raised on other threads, and close what they opened in finally.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Jalvivex.Common.Transport.Channels;
using Jalvivex.Common.Transport.Interface;
using Jalvivex.Common.Transport.Interface.Util;
using Jalvivex.Common.Transport.Tcp.Modern2;
using Jalvivex.Common.Transport.Tcp.Modern2.Util;
using Jalvivex.Config.Reader.Dummy;
using Jalvivex.Config.Reader.Impl.Inpc;
using SocketSlim.ChannelWrapper;
using SocketSlim.Client;
using Xunit;

namespace Jalvivex.Tests.Transport
{
	public class TcpTransportTests
	{
		/// <summary>Server whose accepted channels read and write big-endian length prefixes.</summary>
		private class BigEndianServer : NamedServerSocketWrapper
		{
			/// <summary>
			/// Makes every accepted channel big-endian.
			/// </summary>
			protected override NamedSocketChannel WrapChannel(ISocketChannel socketChannel) => new BigEndianChannel(socketChannel);

			private class BigEndianChannel : NamedSocketChannel
			{
				public BigEndianChannel(ISocketChannel socketChannel) : base(socketChannel) => UseBigEndian = true;
			}
		}

		private static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);

		/// <summary>Starts a server on a free loopback port and connects a settings-driven client to it, as ServerMultiplexorBase does.</summary>
		private static (NamedServerSocketWrapper server, NamedStandaloneSocketChannelWithSettings client, INamedClientChannel accepted, DummyAddressReader config)
			Connect(bool bigEndian)
		{
			// Binding port 0 has the OS pick a free port, which is read and then released for the
			// server to listen on.
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			var port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();

			var server = bigEndian ? new BigEndianServer() : new NamedServerSocketWrapper();
			server.ListenIp = "127.0.0.1";
			server.ListenPort = port;
			var accepted = new TaskCompletionSource<INamedClientChannel>();
			// Raised when the server accepts the client; TrySetResult ignores any later accept.
			server.ChannelOpenedNamed += (m, c) => accepted.TrySetResult(c);
			server.StartListening();

			var config = DummyAddressReader.CreateInstance();
			config.Host = "127.0.0.1";
			config.Port = port;
			// The client reads its address and byte order from this config, which must match the
			// server's framing.
			config.UseBigEndian = bigEndian;
			var client = new NamedStandaloneSocketChannelWithSettings("test", 8192, config);
			var connected = new TaskCompletionSource<bool>();
			// Subscribed before Open so that a fast connect is not missed.
			client.StateChanged += (c, o, n) => { if (n == ChannelState.Connected) connected.TrySetResult(true); };
			client.Open();
			// The client's Connected state and the server's accept must both arrive within Wait,
			// or the test fails here.
			Assert.True(connected.Task.Wait(Wait) && accepted.Task.Wait(Wait));
			return (server, client, accepted.Task.Result, config);
		}

		private static string Take(BlockingCollection<string> received)
		{
			// Fails the test if nothing arrives within Wait, instead of blocking forever.
			Assert.True(received.TryTake(out var message, Wait));
			return message;
		}

		[Theory]
		[InlineData(false)]
		[InlineData(true)]
		public void ClientAndServerExchangeFramedPacketsBothWays(bool bigEndian)
		{
			var (server, client, accepted, config) = Connect(bigEndian);
			try
			{
				var atServer = new BlockingCollection<string>();
				var atClient = new BlockingCollection<string>();
				// Handlers are attached before any send, since packets may arrive as soon as they
				// are written.
				accepted.MessageReceivedNamed += (c, m) => atServer.Add(Encoding.UTF8.GetString(m));
				client.MessageReceivedNamed += (c, m) => atClient.Add(Encoding.UTF8.GetString(m));

				// Sent back to back, the packets may share one read; each arrives whole and in order.
				foreach (var text in new[] { "hello", "", new string('x', 70000) })
					client.Send(Encoding.UTF8.GetBytes(text));
				accepted.Send(Encoding.UTF8.GetBytes("welcome"));

				// The empty packet still arrives as its own message, and the 70000-byte one
				// arrives as a single message.
				Assert.Equal(new[] { "hello", "", new string('x', 70000) }, new[] { Take(atServer), Take(atServer), Take(atServer) });
				Assert.Equal("welcome", Take(atClient));

				// The address of a connected channel can't be changed through its config.
				Assert.Throws<PropertyChangeFailedException>(() => config.Port = 1);
			}
			finally
			{
				// Closes the client, then the server's connections, then the listener.
				client.Close();
				server.CloseAllConnections();
				server.StopListening();
			}
		}

		[Fact]
		public void ClosedPeerDisconnectsTheOtherSide()
		{
			var (server, client, accepted, _) = Connect(false);
			try
			{
				// Keeps the client from reconnecting, so it can be seen staying Disconnected.
				client.AutoReconnect = false;
				var clientDown = new TaskCompletionSource<bool>();
				client.StateChanged += (c, o, n) => { if (n == ChannelState.Disconnected) clientDown.TrySetResult(true); };

				accepted.Close();

				Assert.True(clientDown.Task.Wait(Wait));
				// The server no longer counts the closed connection.
				Assert.Equal(0, server.ConnectionsCount);
			}
			finally
			{
				client.Close();
				server.StopListening();
			}
		}

		/// <summary>A socket whose received bytes the test supplies, framed as the peer would send them.</summary>
		private class FedSocket : ISocketChannel
		{
			public EndPoint RemoteEndPoint => null;
			public ChannelSettingsAndStats SettingsAndStats { get; } = new ChannelSettingsAndStats();
			public void Send(byte[] data) { }
			public void Close() { }
			public event BytesReceivedHandler BytesReceived;
			public event EventHandler Closed;
			public event EventHandler<ExceptionEventArgs> Error;
			/// <summary>
			/// Frames each text as a 4-byte BitConverter length, in the machine's byte order,
			/// followed by its UTF-8 bytes, all in one BytesReceived call. The length counts chars,
			/// so the texts must be one byte per char in UTF-8. The event is raised without a null
			/// check, so a channel must be attached first.
			/// </summary>
			public void Receive(params string[] texts) =>
				BytesReceived(this, texts.SelectMany(t => BitConverter.GetBytes(t.Length).Concat(Encoding.UTF8.GetBytes(t))).ToArray());
		}

		private class ReattachedChannel : NamedSocketChannel
		{
			public ReattachedChannel(ISocketChannel socketChannel) : base(socketChannel) { }
			/// <summary>
			/// Exposes the protected SetSocketChannel so a test can move the channel onto a new
			/// socket.
			/// </summary>
			public void Attach(ISocketChannel socketChannel) => SetSocketChannel(socketChannel);
		}

		[Fact]
		public void AChannelClosedOnReceiveQueueOverflowDeliversOnItsNextSocket()
		{
			var first = new FedSocket();
			// A queue of one with CloseSocket makes the second packet of a single read close the
			// first socket.
			var channel = new ReattachedChannel(first) { MaxReceiveQueueLength = 1, ReceiveQueueOverflowBehavior = ReceiveQueueOverflowBehavior.CloseSocket };
			var received = new List<string>();
			channel.MessageReceived += (c, m) => received.Add(Encoding.UTF8.GetString(m));

			// The second packet of one read overflows the queue, which closes the socket.
			first.Receive("a", "b");
			var second = new FedSocket();
			channel.Attach(second);
			second.Receive("c");

			// Contains, not Equal: whether a or b was delivered is not part of the check.
			Assert.Contains("c", received);
		}

		[Fact]
		public void AMessageFromTheNextSocketWaitsForTheDrainThatCaughtAHandlerException()
		{
			var first = new FedSocket();
			var second = new FedSocket();
			var channel = new ReattachedChannel(first);
			var delivered = new List<string>();
			channel.MessageReceived += (c, m) =>
			{
				var text = Encoding.UTF8.GetString(m);
				delivered.Add(text);
				// The exception thrown for a must neither stop b nor escape from Receive.
				if (text == "a")
					throw new InvalidOperationException();
				// While "b" is being handled, the channel reconnects and the new socket receives "c".
				if (text == "b")
				{
					channel.Attach(second);
					second.Receive("c");
					delivered.Add("b done");
				}
			};

			first.Receive("a", "b");

			// c arrives while b's handler is still running, yet is delivered only after b done, so
			// handlers never run nested, even after one threw.
			Assert.Equal(new[] { "a", "b", "b done", "c" }, delivered);
		}

		private class TokenizerSettings : IStreamTokenizerSettingsProvider
		{
			/// <summary>
			/// Lengths above 16 are rejected, and lengths are read little-endian.
			/// </summary>
			public long MaxMessageSize => 16;
			public bool UseBigEndian => false;
		}

		[Fact]
		public void TokenizerJoinsAPacketSplitAcrossReadsAndRejectsOversizedLengths()
		{
			var tokenizer = new StreamTokenizer(new TokenizerSettings());
			// Seven bytes: a 4-byte length of 3, then the payload 7, 8, 9.
			var frame = BitConverter.GetBytes(3).Concat(new byte[] { 7, 8, 9 }).ToArray();

			// Feeds bytes 0–1, then 2–4 (the rest of the length and the first payload byte), then
			// 5–6; the second argument is how many bytes to read.
			Assert.Empty(tokenizer.Parse(frame.Take(2).ToArray(), 2));
			Assert.Empty(tokenizer.Parse(frame.Skip(2).Take(3).ToArray(), 3));
			// Stopped mid-packet, so the tokenizer reports it isn't finished.
			Assert.False(tokenizer.IsFinished);
			var parsed = tokenizer.Parse(frame.Skip(5).ToArray(), 2).ToList();
			Assert.Equal(new byte[] { 7, 8, 9 }, Assert.Single(parsed));
			Assert.True(tokenizer.IsFinished);

			// A length of 17 exceeds MaxMessageSize 16; ToList enumerates the result, so a lazily
			// run Parse also throws inside the lambda.
			Assert.Throws<System.IO.InvalidDataException>(() => tokenizer.Parse(BitConverter.GetBytes(17), 4).ToList());
		}
	}
}
