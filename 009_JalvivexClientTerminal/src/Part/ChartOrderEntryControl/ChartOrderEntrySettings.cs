/*
 * Builds the order-entry settings frontend over a backend store. ShowConfirmationWindow uses the
 * backend's own value when one has been set explicitly, then falls back to the parent's value, and
 * finally to true. The Parent setter keeps a typed reference to the parent for that fallback.
 */
namespace Jalvivex.ClientTerminal.Part.ChartOrderEntryControl
{
    using System;
    using System.Xml.Serialization;

    using Castle.Core;

    using Jalvivex.ClientTerminal.Framework.Linkage;
    using Jalvivex.ClientTerminal.Framework.Settings;
    using Jalvivex.Config.Reader.Impl.Inpc;
    using Jalvivex.Common.Transport.Tcp.Messages.Data;

    [Interceptor(typeof(InpcRollbackInterceptor))]
    public abstract class ChartOrderEntrySettings : LinkableWindowPresenterSettings, IChartOrderEntrySettingsFrontend
    {
        private readonly ChartOrderEntrySettingsBackend backend;
        /// <summary>
        /// Typed copy of Parent, assigned only by the Parent setter.
        /// </summary>
        private IChartOrderEntrySettingsFrontend parent;

        public ChartOrderEntrySettings(ChartOrderEntrySettingsBackend backend)
            : base(backend)
        {
            this.backend = backend;
        }

        public override ISettings Parent 
        { 
            get
            {
                return base.Parent;
            }
            set
            {
                // A null value also fails this check, so Parent can never be set to null here.
                if (!(value is IChartOrderEntrySettingsFrontend))
                {
                    throw new InvalidOperationException("Parent for " + GetType().Name + " must implement IChartOrderEntrySettingsFrontend interface.");
                }

                base.Parent = value;

                parent = value as IChartOrderEntrySettingsFrontend;
            }
        }

        public virtual bool ShowConfirmationWindow
        {
            get
            {
                // For example, with no local value and a parent returning false, the result is
                // false. With no local value and no parent, it is true.
                if (backend.ShowConfirmationWindowHasValue)
                {
                    return backend.ShowConfirmationWindow;
                }

                return parent == null || parent.ShowConfirmationWindow;
            }
            set
            {
                // Setting a value also marks it as present, so later reads stop consulting the
                // parent even if the value equals the parent's.
                backend.ShowConfirmationWindow = value;
                backend.ShowConfirmationWindowHasValue = true;
            }
        }
    }
}
