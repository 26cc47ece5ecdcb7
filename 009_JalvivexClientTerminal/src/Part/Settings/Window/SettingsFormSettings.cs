/*
 * Frontend settings for the settings form: it keeps its backend and accepts as parent only another
 * settings-form frontend, with Castle attaching the InpcRollbackInterceptor.
 */
using System;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Settings.Library;
using Jalvivex.Config.Reader.Impl.Inpc;
using Castle.Core;

namespace Jalvivex.ClientTerminal.Part.Settings.Window
{
	[Interceptor(typeof(InpcRollbackInterceptor))]
	public abstract class SettingsFormSettings : WindowPresenterSettings, ISettingsFormSettingsFrontend
	{
		readonly SettingsFormSettingsBackend backend;
		ISettingsFormSettingsFrontend parent;

		public SettingsFormSettings(SettingsFormSettingsBackend backend)
			: base(backend)
		{
			this.backend = backend;
		}

		public override ISettings Parent
		{
			get { return base.Parent; }
			set
			{
				// The type check runs before base.Parent is assigned, so a rejected value leaves
				// both the base parent and the field unchanged.
				if (!(value is ISettingsFormSettingsFrontend))
					throw new InvalidOperationException("Parent for " + GetType().Name + " must implement ISettingsFormSettingsFrontend interface.");
				base.Parent = value;
				parent = value as ISettingsFormSettingsFrontend;
			}
		}
	}
}
