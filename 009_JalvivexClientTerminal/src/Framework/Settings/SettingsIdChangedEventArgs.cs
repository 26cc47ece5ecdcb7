/*
 * Immutable event data for a changed persist id: the settings-aware window it concerns, the old
 * and new ids and the PersistIdChangeResponse. All are fixed at construction and exposed through
 * read-only properties.
 */
using System;

namespace Jalvivex.ClientTerminal.Framework.Settings
{
	public class SettingsIdChangedEventArgs : EventArgs
	{
		private readonly ISettingsAware window;
		private readonly string oldId;
		private readonly string newId;
		private readonly PersistIdChangeResponse changeResponse;

		public SettingsIdChangedEventArgs(ISettingsAware window, string oldId, string newId, PersistIdChangeResponse changeResponse)
		{
			this.window = window;
			this.oldId = oldId;
			this.newId = newId;
			this.changeResponse = changeResponse;
		}

		public ISettingsAware Window
		{
			get { return window; }
		}

		public string OldId
		{
			get
			{
				return oldId;
			}
		}

		public string NewId
		{
			get
			{
				return newId;
			}
		}

		public PersistIdChangeResponse ChangeResponse
		{
			get { return changeResponse; }
		}
	}
}
