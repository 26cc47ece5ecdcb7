/*
 * Frontend for the settings window's stored values, wrapping a SettingsFormSettingsBackend and
 * intercepted by InpcRollbackInterceptor; it adds no values of its own and only restricts which
 * settings may become its parent.
 */
using System;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Settings.Library;
using Jalvivex.Config.Reader.Impl.Inpc;
using Castle.Core;

namespace Jalvivex.ClientTerminal.Part.SettingsForm
{
	using Jalvivex.Common.Utils;

	[Interceptor(typeof (InpcRollbackInterceptor))]
	public abstract class SettingsFormSettings : WindowPresenterSettings, ISettingsFormSettingsFrontend
	{
		private readonly SettingsFormSettingsBackend backend;
        private ISettingsFormSettingsFrontend parent;

		public SettingsFormSettings ( SettingsFormSettingsBackend backend ) : base( backend )
		{
			this.backend = backend;
		}

        public override ISettings Parent
        {
            get { return base.Parent; }
            // Rejects any parent, null included, that does not implement
            // ISettingsFormSettingsFrontend, before base.Parent is changed.
            set
            {
                if (!(value is ISettingsFormSettingsFrontend))
                {
                    throw new InvalidOperationException("Parent for " + GetType().Name + " must implement ISettingsFormSettingsFrontend interface.");
                }

                base.Parent = value;
                this.parent = value as ISettingsFormSettingsFrontend;
            }
        }
	}
}
