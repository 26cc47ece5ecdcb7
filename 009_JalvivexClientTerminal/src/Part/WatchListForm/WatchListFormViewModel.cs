/*
 * Holds the watch-list form's caption, settings and link manager; the settings and link manager
 * are supplied afterwards through ApplySettings and Attach.
 */
using Castle.Core;
using Jalvivex.ClientTerminal.Framework;
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Jalvivex.ClientTerminal.Framework.Linkage;
using Jalvivex.ClientTerminal.Framework.Settings;

namespace Jalvivex.ClientTerminal.Part.WatchListForm
{
    [Interceptor(typeof(AutoNotifyPropertyChangedInterceptor))]
    public class WatchListFormViewModel : AutoNotifyBaseClass
    {
        public virtual string Caption { get; set; } = Strings.T("Watch List");

        public ISettings Settings { get; private set; }

        public ILinkManager LinkManager { get; private set; }

        public void ApplySettings(ISettings settings)
        {
            Settings = settings;
            // Settings has a private, non-virtual setter, so the interceptor cannot notify for it
            // and the change is raised here; LinkManager is set without any notification.
            RaisePropertyChanged(nameof(Settings));
        }

        public void Attach(ILinkManager linkManager)
        {
            LinkManager = linkManager;
        }
    }
}
