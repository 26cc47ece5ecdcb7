/*
 * Channel for a connection accepted by the server. It starts in the Connected state and is stamped
 * with its UTC creation time, which the unknown-connection check uses as its age. When the
 * underlying socket closes, it switches to Disconnected and raises the state events through which
 * the server drops it.
 */
using System;
using Jalvivex.Common.Transport.Interface;
using NLog;
using SocketSlim.ChannelWrapper;
using SocketSlim.Client;

namespace Jalvivex.Common.Transport.Tcp.Modern2
{
	public class NamedSocketChannel : NamedSocketChannelWrapper
	{
		private static readonly Logger logger = LogManager.GetCurrentClassLogger();

		ChannelState state = ChannelState.Connected;

		readonly DateTime creationTime = DateTime.UtcNow;

		public NamedSocketChannel(ISocketChannel socketChannel)
		{
			SetSocketChannel(socketChannel);
		}

		public DateTime CreationTime { get { return creationTime; } }

		protected override void OnSocketChannelClosed(object sender, EventArgs e)
		{
			ChangeState(ChannelState.Disconnected);
		}

		protected override void OnSocketChannelError(object sender, ExceptionEventArgs e)
		{
			logger.Debug(e.Exception, "Error in socket channel {0}", Name);
		}

		public void ChangeState(ChannelState newState)
		{
			// Raises the events even when the new state equals the old one.
			var prevState = state;
			state = newState;
			RaiseStateChanged(prevState, newState);
		}

		public override ChannelState State { get { return state; } }
	}
}
