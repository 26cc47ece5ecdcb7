/*
 * Pairs a form's presenter type and settings category with its settings object, and turns that
 * pairing into a WindowListItem that refers to the settings through their persist id.
 */
using System;
using System.Windows;
using Jalvivex.ClientTerminal.Framework.Settings;
using Newtonsoft.Json;

namespace Jalvivex.ClientTerminal.Framework.Layout
{
	public class WindowLayoutSettings
	{
		private readonly Type presenterType;
		private readonly string categoryId;
		private readonly ISettings windowSettings;

		public WindowLayoutSettings(Type presenterType, string categoryId, ISettings windowSettings)
		{
			this.presenterType = presenterType;
			this.categoryId = categoryId;
			this.windowSettings = windowSettings;
		}

		public ISettings WindowSettings
		{
			get { return windowSettings; }
		}

		/// <summary>
		/// PersistId is read when this is called, not when the object is built, so it reflects the
		/// settings' current id.
		/// </summary>
		public WindowListItem ToLayoutManagerSettings()
		{
			return new WindowListItem
			{
				PresenterType = presenterType,
				SettingsCategoryId = categoryId,
				SettingsPersistId = windowSettings.PersistId
			};
		}
	}
}
