/*
 * Bridges a connection manager and a message bus. Each newly opened named channel gets receive and
 * state handlers, and its connect and disconnect events are published on the bus with a "from"
 * header naming the channel. Start subscribes this object to rename, disconnect and kick messages,
 * using CheckApplicable as the filter predicate. Incoming messages are addressed through one of
 * three headers, "to", "toList" or "toPattern", which are resolved against the acceptor.
 * Subclasses supply Register and the handling of raw received bytes.
 * FinishedInitialMessageRegistration sets the event exposed as WorkFinishedEvent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Jalvivex.Common.Sequencing;
using Jalvivex.Common.Transport.Bus.ChannelProxy.Messages;
using Jalvivex.Common.Transport.Channels;
using Jalvivex.Common.Transport.Tcp.Messages;
using Jalvivex.Common.Utils.Extensions;
using NLog;

namespace Jalvivex.Common.Transport.Bus.ChannelProxy
{
	public abstract class BaseConnectionAcceptorProxy: IConnectionAcceptorProxy, IWorkFinishedHandleProvider,
		IMessageHandler<RenameChannelMessage>, IMessageHandler<DisconnectChannelMessage>, IMessageHandler<KickChannelMessage>
	{
		private static readonly Logger logger = LogManager.GetCurrentClassLogger();
		/// <summary>
		/// Shared zero-length result, used when no addressing header is present or a "to" name
		/// resolves to no channel.
		/// </summary>
		private static readonly IEnumerable<INamedClientChannel> emptyChannelsList = new INamedClientChannel[0];
		
		/// <summary>
		/// Starts unset and is set only by FinishedInitialMessageRegistration; anyone waiting on
		/// WorkFinishedEvent blocks until then.
		/// </summary>
		private readonly ManualResetEvent handlersInstalledEvent = new ManualResetEvent(false);
		private readonly string sequenceName;
		private readonly INamedChannelManager acceptor;
		private readonly IBus bus;

		protected BaseConnectionAcceptorProxy(INamedChannelManager connectionAcceptor, IBus bus, string sequenceName = null)
		{
			acceptor = connectionAcceptor;
			this.sequenceName = sequenceName;
			this.bus = bus;
		}

		public abstract IConnectionAcceptorProxy Register<T>() where T : class;

		/// <summary>
		/// Protected, so the derived class chooses when listening begins; channels opened before
		/// this call never get the handlers attached in OnConnectionAcceptorOnChannelOpenedNamed.
		/// </summary>
		protected void Start()
		{
			acceptor.ChannelOpenedNamed += OnConnectionAcceptorOnChannelOpenedNamed;
			
			bus.Subscribe<RenameChannelMessage>(this, CheckApplicable);
			bus.Subscribe<DisconnectChannelMessage>(this, CheckApplicable);
			bus.Subscribe<KickChannelMessage>(this, CheckApplicable);
		}

		protected INamedChannelManager Acceptor
		{
			get { return acceptor; }
		}

		protected IBus Bus => bus;

		private void OnConnectionAcceptorOnChannelOpenedNamed(INamedChannelManager manager, INamedClientChannel newChannel)
		{
			newChannel.MessageReceivedNamed += OnMessageReceivedNamed;
			newChannel.StateChangedNamed += OnStateChangedNamed;

			// Only a channel already connected when it is opened produces ConnectedMessage here;
			// OnStateChangedNamed publishes nothing for a later move into Connected.
			if (newChannel.State == Interface.ChannelState.Connected)
			{
				var message = new ConnectedMessage
				{
					Name = newChannel.Name,
					RemoteIp = newChannel.Ip
				};
				// The "from" header carries the channel name so subscribers can tell which client
				// the message concerns.
				bus.Send(message, new Dictionary<string, string[]> {{"from", new[] {newChannel.Name}}});
			}
		}

		private void OnStateChangedNamed(INamedClientChannel channel, Interface.ChannelState state, Interface.ChannelState curState)
		{
			// Disconnected is sent on every transition into Disconnected, whatever the previous
			// state was.
			if (curState == Interface.ChannelState.Disconnected)
			{
				var message = new DisconnectedMessage
				{
					ChannelName = channel.Name
				};
				bus.Send(message, new Dictionary<string, string[]> {{"from", new[] {channel.Name}}});
			}
		}

		protected abstract void OnMessageReceivedNamed(INamedClientChannel channel, byte[] message);

		public void FinishedInitialMessageRegistration()
		{
			if(sequenceName!=null)
				logger.Trace("Sequence {0} part {1} is complete", sequenceName, GetType().Name);
			handlersInstalledEvent.Set();
		}

		/// <summary>
		/// The headers are tried in the order "to", "toList", "toPattern", and the first one
		/// present decides. For "to" only the first array element is looked up. For "toList" the
		/// result is true once any name resolves, so ["a","b"] with only "b" known gives true. With
		/// none of the three headers the result is false.
		/// </summary>
		protected bool CheckApplicable(IDictionary<string, string[]> headers)
		{
			if (headers.TryGetValue("to", out var toValue))
			{
				var toName = toValue[0];
				try
				{
					// The indexer returns null for an unknown name. An ArgumentNullException from
					// this lookup is logged and rethrown to the caller.
					return acceptor[toName] != null;
				}
				catch(ArgumentNullException)
				{
					logger.Error("Cannot check if message to [{0}] is applicable", toName);
					throw;
				}
			}
			if (headers.TryGetValue("toList", out toValue))
			{
				foreach (var toName in toValue)
				{
					if (acceptor[toName] != null) return true;
				}
				return false;
			}
			return headers.TryGetValue("toPattern", out var pattern) && acceptor.HasByPattern(pattern[0]);
		}

		public void Handle(RenameChannelMessage message, IDictionary<string, string[]> headers)
		{
			logger.Info("Renaming channel with old name {0} to new name {1}", message.OldName, message.NewName);
			// The target comes from the addressing headers, not from OldName. No match returns
			// silently, and more than one match throws inside FindSingleChannel.
			var clientChannel = FindSingleChannel(headers);
			if(clientChannel==null)
				return;
			
			RenameChannel(clientChannel, message.NewName);
		}

		public void Handle(KickChannelMessage message, IDictionary<string, string[]> headers)
		{
			var clientChannel = FindSingleChannel(headers);
			if (clientChannel == null)
			{
				logger.Warn("Channel name '{0}' could not be used to kick as {1} because of {2}{3}", 
					BusPredicates.To(headers)??string.Empty, message.NewChannelName, message.Reason, message.Description?.ToString().SafeSurround(" ", " "));
				return;
			}
			logger.Info("Kicking channel {0} as {1} because {2}{3}", clientChannel.Name, message.NewChannelName,
				message.Reason, message.Description?.ToString().SafeSurround(" ", " "));

			// The reject is sent to NewChannelName, so the rename must come first for a "to"
			// lookup to find the channel under that name. The channel is closed only after that
			// send.
			RenameChannel(clientChannel, message.NewChannelName);
			bus.SendTo(new ConnectionReject(message.Reason, message.Description), message.NewChannelName);

			CloseChannels(new[] {clientChannel});

			logger.Info("Channel {0} kicked", message.NewChannelName);
		}

		/// <summary>
		/// Exceptions from the Name setter are logged and swallowed, so callers carry on whether or
		/// not the rename took effect.
		/// </summary>
		private void RenameChannel(INamedClientChannel clientChannel, string newName)
		{
			var oldName = clientChannel.Name;
			try
			{
				clientChannel.Name = newName;
				logger.Info("Channel {0} has been renamed to {1}", oldName, newName);
			}
			catch (Exception exc)
			{
				logger.Error(exc, "Channel rename skipped {0}", oldName);
			}
		}

		public void Handle(DisconnectChannelMessage message, IDictionary<string, string[]> headers)
		{
			var selectedChannels = GetChannelsByHeaders(acceptor, headers);
			CloseChannels(selectedChannels);
		}

		private void CloseChannels(IEnumerable<INamedClientChannel> channels)
		{
			foreach (var channel in channels)
			{
				channel.Close();
			}
		}

		/// <summary>
		/// Precedence here is "to", then "toPattern", then "toList". Unknown names are skipped, so
		/// a toList of ["a","x","b"] with "x" unknown yields [a, b]. "to" yields zero or one
		/// channel, and "toPattern" returns whatever FindByPattern gives.
		/// </summary>
		public static IEnumerable<INamedClientChannel> GetChannelsByHeaders(INamedChannelManager acceptor, IDictionary<string, string[]> headers)
		{
			if(headers.TryGetValue("to", out var toValue))
			{
				var toName = toValue[0];
				var channelClient = acceptor[toName];
				return (channelClient == null) ? emptyChannelsList : new[] {channelClient};
			}
			if(headers.TryGetValue("toPattern", out toValue))
			{
				var pattern = toValue[0];
				return acceptor.FindByPattern(pattern);
			}
			if (headers.TryGetValue("toList", out toValue))
			{
				var channels = new List<INamedClientChannel>(toValue.Length);
				foreach(var toName in toValue)
				{
					var channelClient = acceptor[toName];
					if(channelClient!=null)
						channels.Add(channelClient);
				}
				return channels;
			}
			return emptyChannelsList;
		}

		private INamedClientChannel FindSingleChannel(IDictionary<string, string[]> headers)
		{
			var channels = GetChannelsByHeaders(acceptor, headers);
			// A pattern result may be any enumerable, so it is materialized once to count it.
			var list = channels as IList<INamedClientChannel>??channels.ToList();
			if(list.Count == 0)
				return null;
			// This happens, for example, when a "toPattern" header matches two channels.
			if (list.Count > 1)
				throw new InvalidOperationException("More than one channel has been found");
			return list[0];
		}

		/// <summary>
		/// Exposes the same event that FinishedInitialMessageRegistration sets.
		/// </summary>
		public ManualResetEvent WorkFinishedEvent => handlersInstalledEvent;
	}
}
