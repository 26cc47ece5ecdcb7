/*
 * Builds the default settings for a level-2 window when none are stored. The persist id
 * "AllLevel2" gets a horizontal layout and newly created static level-2, send-order and dynamic
 * level-2 sub-settings. Any other id gets only its id and a default window position, so its other
 * values are left unset.
 */
namespace Jalvivex.ClientTerminal.Part.Level2Form
{
	using System;
	using Castle.Core;
	using Jalvivex.ClientTerminal.CustomControl.Grid;
	using Jalvivex.ClientTerminal.Framework.Settings;
	using Jalvivex.ClientTerminal.Framework.Settings.Library;
	using Jalvivex.ClientTerminal.Part.Level2Control;
	using Jalvivex.ClientTerminal.Part.SendOrderControl;
	using Jalvivex.Common.Utils;
	using Jalvivex.Config.Reader.Impl.Inpc;
	
	public class Level2FormSettingsInstaller : ISettingsInstaller
	{
		public ISettings GetHardcodedDefaults(string persistId, Type windowType)
		{
			// The match is exact and case-sensitive.
			if (persistId == "AllLevel2")
			{
				return SettingsWrapper.WrapBackend(new Level2FormSettingsBackend
				{
					PersistId = persistId,
					Type = Level2Type.Horizontal,
					TypeHasValue = true,
					
					StaticLevel2Settings = new Level2ControlSettingsBackend(),
					SendOrderControlSettings = new SendOrderControlSettingsBackend(),
					DynamicLevel2Settings = new DynamicLevel2Control.DynamicLevel2ControlSettingsBackend(),
					
					WindowSettings = WindowPositionSettingsExtensions.CreateDefault(),
				});
			}
			
			// Every other id, null included, lands here.
			return SettingsWrapper.WrapBackend(new Level2FormSettingsBackend
			{
				PersistId = persistId,
				
				WindowSettings = WindowPositionSettingsExtensions.CreateDefault(),
			});
		}
	}
}
