/*
 * Tracks every accepted server connection in a map keyed by name, so other code can find, count
 * and close clients by name. Each accepted socket is wrapped with a generated name built from the
 * prefix and a counter. Once opened, the channel is added to the map, which follows its renames
 * and drops it when its state changes. Names that still start with the prefix mark connections
 * that have not been renamed, and this splits the counts and lists into "unknown" and "user"
 * groups. Every access to the map locks the map itself, and lists are returned as copies so
 * callers can enumerate them after the lock is released.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Jalvivex.Common.Transport.Channels;
using Jalvivex.Common.Transport.Interface;
using Jalvivex.Common.Transport.Interface.Util;
using NLog;
using SocketSlim.ChannelWrapper;
using SocketSlim.Client;

namespace Jalvivex.Common.Transport.Tcp.Modern2
{
	public class NamedServerSocketWrapper : ServerSocketWrapper<NamedSocketChannel>, INamedChannelManager
	{
		private static readonly Logger logger = LogManager.GetCurrentClassLogger();

		/// <summary>
		/// Guarded by locking on itself; a channel is held here from RaiseChannelOpened until its
		/// first reported state change.
		/// </summary>
		readonly Dictionary<string, NamedSocketChannel> nameToConnection = new Dictionary<string, NamedSocketChannel>();
		readonly string defaultPrefix;
		/// <summary>
		/// Incremented atomically because accepted sockets may be wrapped on different threads; the
		/// first channel gets 1, so with the default prefix the names run "Unknown#1", "Unknown#2"
		/// and so on.
		/// </summary>
		int channelCounter = 0;

		public NamedServerSocketWrapper(string defaultPrefix = "Unknown#")
		{
			this.defaultPrefix = defaultPrefix;
		}

		protected override NamedSocketChannel WrapChannel(ISocketChannel socketChannel)
		{
			return new NamedSocketChannel(socketChannel)
			{
				Name = defaultPrefix + Interlocked.Increment(ref channelCounter)
			};
		}

		protected override void OnServerSocketError(object sender, ExceptionEventArgs e)
		{
			logger.Debug(e.Exception, "Error accepting connection");
		}

		///<inheritdoc/>
		public INamedClientChannel this[string name]
		{
			get
			{
				lock (nameToConnection)
				{
					NamedSocketChannel channel;
					// Leaves channel null, and so returns null, when no channel has that name.
					nameToConnection.TryGetValue(name, out channel);
					return channel;
				}
			}
		}

		/// <inheritdoc cref="INamedChannelManager"/>
		public IEnumerable<INamedClientChannel> FindByPattern(string pattern)
		{
			// The pattern is compiled before the lock is taken, so an invalid pattern throws from
			// the Regex constructor without touching the map; Match is unanchored, so "trader"
			// matches both "trader7" and "oldtrader".
			var re = new Regex(pattern);
			lock (nameToConnection)
				return nameToConnection.Values.Where(c => re.Match(c.Name).Success).ToList();
		}

		/// <inheritdoc cref="INamedChannelManager"/>
		public bool HasByPattern(string pattern)
		{
			var re = new Regex(pattern);
			lock (nameToConnection)
				return nameToConnection.Values.Any(c => re.Match(c.Name).Success);
		}

		public int ConnectionsCount { get { lock (nameToConnection) return nameToConnection.Count; } }

		/// <summary>
		/// A channel counts as a user connection once its name no longer starts with the prefix;
		/// renaming it to something like "Unknown#x" puts it back in the unknown group.
		/// </summary>
		public int UserConnectionsCount
		{
			get
			{
				lock (nameToConnection)
					return nameToConnection.Values.Count(c => !c.Name.StartsWith(defaultPrefix));
			}
		}

		public int UnknownConnectionsCount
		{
			get
			{
				lock (nameToConnection)
					return nameToConnection.Values.Count(c => c.Name.StartsWith(defaultPrefix));
			}
		}

		public IEnumerable<INamedClientChannel> UserConnections
		{
			get
			{
				lock (nameToConnection)
					return nameToConnection.Values.Where(c => !c.Name.StartsWith(defaultPrefix)).ToList();
			}
		}

		public IEnumerable<INamedClientChannel> UnknownConnections
		{
			get
			{
				lock (nameToConnection)
					return nameToConnection.Values.Where(c => c.Name.StartsWith(defaultPrefix)).ToList();
			}
		}

		protected override void RaiseStateChanged(ChannelManagerState prevstate, ChannelManagerState curstate)
		{
			base.RaiseStateChanged(prevstate, curstate);
			RaiseStateChangedNamed(prevstate, curstate);
		}

		/// <summary>
		/// This event can be raised in different threads.
		/// </summary>
		public event HandleNamedChannelManagerStateChangeDelegate StateChangedNamed;
		protected virtual void RaiseStateChangedNamed(ChannelManagerState prevstate, ChannelManagerState curstate)
		{
			var handler = StateChangedNamed;
			if (handler != null)
				handler(this, prevstate, curstate);
		}

		protected override void RaiseChannelOpened(NamedSocketChannel newchannel)
		{
			lock (nameToConnection)
			{
				// Added before the handlers are hooked and before any open event, so subscribers
				// can already look the channel up by name; a name already in the map makes Add
				// throw, and nothing after this line runs.
				nameToConnection.Add(newchannel.Name, newchannel);
			}

			newchannel.StateChangedNamed += OnChannelStateChanged;
			newchannel.NameChanged += OnChannelNameChanged;

			base.RaiseChannelOpened(newchannel);
			RaiseChannelOpenedNamed(newchannel);
		}

		void OnChannelStateChanged(INamedClientChannel channel, ChannelState prevstate, ChannelState curstate)
		{
			// Removes the channel on any state change it reports; for a NamedSocketChannel, that
			// change comes from its socket closing.
			lock (nameToConnection)
			{
				// Found by channel, since a refused rename leaves it under its old name.
				foreach (var entry in nameToConnection.Where(e => ReferenceEquals(e.Value, channel)).ToList())
					nameToConnection.Remove(entry.Key);
			}
		}

		/// <summary>
		/// The channel's Name field is already updated when this runs, so an exception thrown here
		/// surfaces from the Name setter.
		/// </summary>
		void OnChannelNameChanged(INamedClientChannel sender, string oldName, string newName)
		{
			lock (nameToConnection)
			{
				NamedSocketChannel channel;
				// A missing old name means the channel was already dropped from the map, so the
				// rename is ignored.
				if (!nameToConnection.TryGetValue(oldName, out channel))
					return;

				// A newName already taken by another channel throws before oldName is removed,
				// so the entry stays in the map.
				if (newName != oldName && nameToConnection.ContainsKey(newName))
					throw new ArgumentException("Channel name is already in use: " + newName, "newName");

				nameToConnection.Remove(oldName);
				nameToConnection.Add(newName, channel);
			}
		}

		/// <summary>
		/// This event can be raised in different threads.
		/// </summary>
		public event HandleNewNamedChannelOpeningDelegate ChannelOpenedNamed;
		protected virtual void RaiseChannelOpenedNamed(INamedClientChannel newchannel)
		{
			var handler = ChannelOpenedNamed;
			if (handler != null)
				handler(this, newchannel);
		}

		public void CloseAllConnections()
		{
			NamedSocketChannel[] connections;
			lock (nameToConnection)
			{
				connections = new NamedSocketChannel[nameToConnection.Count];
				// Copied under the lock and closed outside it, because closing can lead to the
				// state-change handler, which takes the same lock and removes entries; removing
				// entries while Values is being enumerated would fail.
				nameToConnection.Values.CopyTo(connections, 0);
			}

			foreach (var connection in connections)
			{
				// An exception from one Close stops the loop and leaves the later channels open.
				connection.Close();
			}
		}

		public void CloseUnknownConnections()
		{
			// UnknownConnections is a snapshot taken at this point; the first failing Close is
			// logged with the channel's name and rethrown, so the remaining channels are not
			// closed.
			foreach (var conn in UnknownConnections)
			{
				try
				{
					conn.Close();
				}
				catch (Exception e)
				{
					logger.Error(e, "Error closing {0} session", conn.Name);
					throw;
				}
			}
		}

		public void CloseAllUsersConnections()
		{
			try
			{
				// Uses the same snapshot approach, but one log message covers the whole loop and
				// does not include the channel name.
				foreach (var s in UserConnections)
					s.Close();
			}
			catch (Exception e)
			{
				logger.Error(e, "Can't close users session");
				throw;
			}
		}
	}
}
