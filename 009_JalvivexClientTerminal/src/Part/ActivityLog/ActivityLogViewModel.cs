/*
 * Exposes the model's log messages to the WPF view only after two things have happened: the view's
 * Loaded event fires and Attach supplies a model. Whichever of these comes second wraps the
 * model's collection in a proxy tied to the view's dispatcher and raises a change notification for
 * Messages. The class is abstract, so it is created as a property-notifying proxy.
 */
using System.Collections.ObjectModel;
using System.Windows;
using Jalvivex.ClientApi.ActivityLogger;
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Jalvivex.ClientTerminal.Framework.Settings.Utils.Segmenting;
using Jalvivex.ClientTerminal.Framework.Threading;
using Jalvivex.ClientTerminal.Framework.Threading.Wpf;
using Castle.Core;

namespace Jalvivex.ClientTerminal.Part.ActivityLog
{
    [Interceptor(typeof (AutoNotifyPropertyChangedInterceptor))]
    public abstract class ActivityLogViewModel : AutoNotifyBaseClass
    {
        private readonly IDispatcherProvider wpfDispatcher;
        private ActivityLogModel model;
        private ObservableCollectionAsyncProxy<ActivityLogMessage> messages;
        private bool isLoaded;

        protected ActivityLogViewModel(ActivityLogWpfFormView view)
        {
            wpfDispatcher = new WpfDispatcherProvider(view.Dispatcher);
            view.Loaded += OnViewLoaded;
        }

        public ObservableCollection<ActivityLogMessage> Messages
        {
            // Stays null until the view is loaded and a proxy exists, so bindings see no
            // collection before then.
            get { return isLoaded && messages != null ? messages.SyncedCollection : null; }
        }

        private void OnViewLoaded(object sender, RoutedEventArgs e)
        {
            isLoaded = true;

            if (model != null) CreateCollectionProxy();
        }

        public void Attach(ActivityLogModel model)
        {
            this.model = model;
            if (isLoaded) CreateCollectionProxy();
        }

        private void CreateCollectionProxy()
        {
            messages = new ObservableCollectionAsyncProxy<ActivityLogMessage>(model.LogMessages, wpfDispatcher);
            RaisePropertyChanged(() => Messages);
        }
    }
}
