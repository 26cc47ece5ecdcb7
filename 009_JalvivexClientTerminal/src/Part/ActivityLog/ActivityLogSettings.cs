/*
 * Defines the activity log window's settings as a backend and frontend pair. The backend adds
 * nothing to the window-presenter backend, while the abstract frontend wraps a backend and
 * restricts which objects may become its parent.
 */
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Settings.Library;
using Jalvivex.Config.Reader.Impl.Inpc;
using Castle.Core;

namespace Jalvivex.ClientTerminal.Part.ActivityLog
{
    [FrontendSettingsType(typeof(ActivityLogSettings))]
    public class ActivityLogSettingsBackend : WindowPresenterSettingsBackend, IActivityLogSettingsBackend
    {
    }

    [Interceptor(typeof(InpcRollbackInterceptor))]
    public abstract class ActivityLogSettings : WindowPresenterSettings, IActivityLogSettingsFrontend
    {
        private readonly ActivityLogSettingsBackend backend;
        private IActivityLogSettingsFrontend parent;

        public ActivityLogSettings(ActivityLogSettingsBackend backend)
            : base(backend)
        {
            this.backend = backend;
        }

        public override ISettings Parent
        {
            get { return base.Parent; }
            set
            {
                // A null value also fails this check, so the parent can never be cleared through
                // this setter.
                if (!(value is IActivityLogSettingsFrontend))
                    throw new System.InvalidOperationException("Parent for " + GetType().Name + " must implement IActivityLogSettingsFrontend interface.");

                base.Parent = value;
                parent = value as IActivityLogSettingsFrontend;
            }
        }
    }
}
