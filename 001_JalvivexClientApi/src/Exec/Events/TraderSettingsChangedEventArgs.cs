/*
 * Event data carrying an InitialTraderSettings object, stored by reference exactly as the
 * constructor receives it and exposed read-only.
 */
using System;
using Jalvivex.Common.Transport.Tcp.Messages;

namespace Jalvivex.ClientApi.Exec.Events
{
	public class TraderSettingsChangedEventArgs : EventArgs
	{
		private readonly InitialTraderSettings traderSettings;

		public TraderSettingsChangedEventArgs(InitialTraderSettings traderSettings)
		{
			this.traderSettings = traderSettings;
		}

		public InitialTraderSettings TraderSettings
		{
			get { return traderSettings; }
		}
	}
}
