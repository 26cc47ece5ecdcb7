/*
 * Adds a mutable name and three named events to a packet channel. Each named event is raised right
 * after the matching base notification and passes the channel itself as sender, which is how
 * listeners such as the server's name map identify it.
 */
using Jalvivex.Common.Transport.Channels;
using Jalvivex.Common.Transport.Interface;

namespace Jalvivex.Common.Transport.Tcp.Modern2
{
	public abstract class NamedSocketChannelWrapper : PacketSocketChannelWrapper, INamedClientChannel
	{
		/// <summary>
		/// Kept until an owner or subclass assigns a real name.
		/// </summary>
		string name = "Undefined";

		/// <inheritdoc cref="INamedClientChannel"/>
		public string Name
		{
			get
			{
				return name;
			}
			set
			{
				// The field is set before NameChanged fires, so handlers see the new Name; if a
				// handler throws, the new value stays. The event also fires when the value is
				// unchanged, which the server's handler tolerates.
				var oldName = name;
				name = value;
				RaiseNameChanged(oldName, value);
			}
		}

		protected override void RaiseMessageReceived(byte[] message)
		{
			base.RaiseMessageReceived(message);
			RaiseMessageReceivedNamed(message);
		}

		/// <summary>
		/// This event can be raised in different threads.
		/// </summary>
		public event HandleNamedChannelMessageDelegate MessageReceivedNamed;
		protected virtual void RaiseMessageReceivedNamed(byte[] message)
		{
			var handler = MessageReceivedNamed;
			if (handler != null)
				handler(this, message);
		}


		protected override void RaiseStateChanged(ChannelState prevstate, ChannelState curstate)
		{
			base.RaiseStateChanged(prevstate, curstate);
			RaiseStateChangedNamed(prevstate, curstate);
		}

		/// <summary>
		/// This event can be raised in different threads.
		/// </summary>
		public event HandleNamedChannelStateChangeDelegate StateChangedNamed;
		protected virtual void RaiseStateChangedNamed(ChannelState prevstate, ChannelState curstate)
		{
			var handler = StateChangedNamed;
			if (handler != null)
				handler(this, prevstate, curstate);
		}

		/// <summary>
		/// This event can be raised in different threads.
		/// </summary>
		public event ConnectionNameChangedDelegate NameChanged;
		protected virtual void RaiseNameChanged(string oldName, string newName)
		{
			var handler = NameChanged;
			if (handler != null)
				handler(this, oldName, newName);
		}
	}
}
