/*
 * Standalone channel whose host, port and byte order follow an address settings object. Settings
 * changes are pushed into the channel as they happen. A change to those properties is vetoed
 * unless the channel is disconnected or the value stays the same. A channel created without
 * settings gets a dummy settings object.
 */
using System;
using System.Net.Sockets;
using Jalvivex.Common.Transport.Channels;
using Jalvivex.Common.Transport.Interface;
using Jalvivex.Common.Transport.Interface.Util;
using Jalvivex.Config;
using Jalvivex.Config.Reader;
using Jalvivex.Config.Reader.Dummy;
using Jalvivex.Config.Reader.Impl.Inpc;
using NLog;
using SocketSlim.ChannelWrapper;
using SocketSlim.Client;

namespace Jalvivex.Common.Transport.Tcp.Modern2
{
	public class NamedStandaloneSocketChannelWithSettings : NamedStandaloneSocketChannel
	{
		private readonly IAddressConfig settings;

		public NamedStandaloneSocketChannelWithSettings(string name, int bufferSize = 8192, IAddressConfig settings = null)
			: base(bufferSize, name)
		{
			this.settings = settings ?? DummyAddressReader.CreateInstance();
			// The veto is hooked before the initial values are copied, and PropertyChanged is
			// hooked last, after the copy.
			this.settings.PropertyChangingEx += OnSettingsPropertyChangingEx;

			ConnectHost = this.settings.Host;
			ConnectPort = this.settings.Port;

			ApplyBigEndianFromSettings();

			this.settings.PropertyChanged += OnSettingsPropertyChanged;
		}

		private void ApplyBigEndianFromSettings()
		{
			// Byte order is taken only from settings that implement IDataFeedAddressConfig; other
			// settings leave UseBigEndian unchanged.
			var dataFeedSettings = settings as IDataFeedAddressConfig;
			if (dataFeedSettings != null)
				UseBigEndian = dataFeedSettings.UseBigEndian;
		}

		private void OnSettingsPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			switch (e.PropertyName)
			{
				// These keys must match the settings' property names exactly, or the change is
				// ignored.
				case "Host":
					ConnectHost = settings.Host;
					break;
				case "Port":
					ConnectPort = settings.Port;
					break;
				case "UseBigEndian":
					ApplyBigEndianFromSettings();
					break;
			}
		}

		void OnSettingsPropertyChangingEx(object sender, PropertyChangingExEventArgs e)
		{
			switch (e.PropertyName)
			{
				case "Host":
				case "Port":
				case "UseBigEndian":
					// For example, while connected, setting Port from 9000 to 9000 passes, but
					// 9000 to 9001 is rejected.
					if (State == ChannelState.Disconnected || object.Equals(e.OldValue, e.NewValue))
						return;
					e.AllowChange = false;
					e.RejectReason = "Cannot change address for connected socket";
					break;
			}
		}

		public override void Dispose()
		{
			// Unsubscribing stops the settings object from holding this channel through its events
			// after disposal.
			settings.PropertyChangingEx -= OnSettingsPropertyChangingEx;
			settings.PropertyChanged -= OnSettingsPropertyChanged;
			base.Dispose();
		}
	}
}
