/*
 * Front end of the clock settings that resolves the time zone through a chain. It uses the
 * backend's own value if one was set, else the parent settings' value, else Moscow.
 */
using System;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Settings.Library;
using Jalvivex.Common.Time;
using Jalvivex.Config.Reader.Impl.Inpc;
using Castle.Core;

namespace Jalvivex.ClientTerminal.Part.Clock
{
    [Interceptor(typeof(InpcRollbackInterceptor))]
    public abstract class ClockSettings : WindowPresenterSettings, IClockSettingsFrontend
    {
        private readonly ClockSettingsBackend backend;
        private IClockSettingsFrontend parent;

        public ClockSettings(ClockSettingsBackend backend) : base(backend)
        {
            this.backend = backend;
        }

        public override ISettings Parent
        {
            set
            {
                // Throws before touching base.Parent, so a rejected parent leaves both the base
                // parent and the typed parent unchanged.
                if (!(value is IClockSettingsFrontend))
                {
                    throw new InvalidOperationException("Parent for " + GetType().Name +
                                                        " must implement IClockSettingsFrontend interface.");
                }
                base.Parent = value;
                this.parent = value as IClockSettingsFrontend;
            }

            get { return base.Parent; }
        }

        public virtual ExchangeTime CurrentType
        {
            get
            {
                return backend.CurrentTypeHasValue
                    ? backend.CurrentType
                    : (parent != null ? parent.CurrentType : ExchangeTime.Moscow);
            }
            set
            {
                // Setting any value, even one equal to the parent's, marks it as set, after which
                // later changes to the parent no longer show through.
                backend.CurrentType = value;
                backend.CurrentTypeHasValue = true;
            }
        }
    }
}
