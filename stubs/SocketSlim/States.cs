// Stand-in for the SocketSlim library, which no registry serves: written from its callers in 005
// (Jalvivex.Common.Transport.Tcp.Modern). States, event args and the socket error exception.
using System;
using System.Net.Sockets;

namespace SocketSlim
{
	/// <summary>Client socket state; 005 casts it to its own ChannelState, so the order matches it.</summary>
	public enum ChannelState
	{
		Disconnected,
		Disconnecting,
		Connecting,
		Connected
	}

	/// <summary>Server socket state; 005 hands it on as ChannelManagerState, so the order matches it.</summary>
	public enum ServerState
	{
		Stopped,
		ShuttingDown,
		StartingUp,
		Listening
	}

	public class StateChangedEventArgs<T> : EventArgs
	{
		public StateChangedEventArgs(T oldState, T newState)
		{
			OldState = oldState;
			NewState = newState;
		}

		public T OldState { get; private set; }
		public T NewState { get; private set; }
	}

	/// <summary>A failed socket operation, with the SocketError it ended with.</summary>
	public class SocketErrorException : Exception
	{
		public SocketErrorException(SocketError socketError, Exception inner = null)
			: base("Socket operation failed: " + socketError, inner)
		{
			SocketError = socketError;
		}

		public SocketError SocketError { get; private set; }

		internal static Exception Wrap(Exception e)
		{
			var se = e as SocketException;
			return se != null ? new SocketErrorException(se.SocketErrorCode, se) : e;
		}
	}
}

namespace SocketSlim.Client
{
	public class ExceptionEventArgs : EventArgs
	{
		public ExceptionEventArgs(Exception exception)
		{
			Exception = exception;
		}

		public Exception Exception { get; private set; }
	}
}
