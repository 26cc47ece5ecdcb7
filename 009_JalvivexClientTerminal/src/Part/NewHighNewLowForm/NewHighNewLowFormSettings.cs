/*
 * Defines the stored and the live settings for the new-high/new-low window. The backend holds
 * plain values, including a nested control-settings backend created by default. The frontend wraps
 * that backend and, where the nested backend is of the concrete type, exposes it as a
 * rollback-capable proxy. Setting a parent links both the window settings and the nested control
 * settings to the parent's, so values can fall back along that chain.
 */
using System;
using System.Linq.Expressions;
using Castle.Core;
using Jalvivex.Config.Reader.Impl.Inpc;
using Jalvivex.ClientTerminal.Framework.Linkage;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Part.NewHighNewLowControl;

namespace Jalvivex.ClientTerminal.Part.NewHighNewLowForm
{
    [FrontendSettingsType(typeof(NewHighNewLowFormSettings))]
    public class NewHighNewLowFormSettingsBackend : LinkableWindowPresenterSettingsBackend, INewHighNewLowFormSettingsBackend
    {
        protected INewHighNewLowControlSettingsBackend controlSettings = new NewHighNewLowControlSettingsBackend();

        public INewHighNewLowControlSettingsBackend ControlSettings
        {
            get { return controlSettings; }
            set { controlSettings = value; }
        }
    }

    [Interceptor(typeof(InpcRollbackInterceptor))]
    public abstract class NewHighNewLowFormSettings : LinkableWindowPresenterSettings, INewHighNewLowFormSettingsFrontend
    {
        private readonly NewHighNewLowFormSettingsBackend backend;

        private INewHighNewLowFormSettingsFrontend parent;
        private INewHighNewLowControlSettingsFrontend controlSettings;

        public NewHighNewLowFormSettings(NewHighNewLowFormSettingsBackend backend) : base(backend)
        {
            this.backend = backend;

            // Only a NewHighNewLowControlSettingsBackend is wrapped; any other implementation, or
            // null, leaves ControlSettings null.
            var controlSettingsBackend = backend.ControlSettings as NewHighNewLowControlSettingsBackend;
            if (controlSettingsBackend != null) 
            {
                controlSettings = InpcRollbackProxyCreator.Instance.Create<NewHighNewLowControlSettings>(controlSettingsBackend);
                this.NotifyPropertyChanged(() => ControlSettings);
            }
        }

        public override ISettings Parent
        {
            get { return base.Parent; }
            set
            {
                // A null value fails this check too, so the parent can't be cleared through this
                // setter.
                if (!(value is INewHighNewLowFormSettingsFrontend))
                {
                    throw new InvalidOperationException("Parent for " + GetType().Name + " must implement INewHighNewLowFormSettingsFrontend interface.");
                }

                base.Parent = value;
                parent = value as INewHighNewLowFormSettingsFrontend;

                // Needs ControlSettings to be non-null; base.Parent and parent are already
                // assigned when this runs.
                ControlSettings.Parent = parent.ControlSettings;
            }
        }

        public virtual INewHighNewLowControlSettingsFrontend ControlSettings
        {
            get { return controlSettings; }
            set { controlSettings = value; }
        }
    }
}
