/*
 * Hosts the activity log window. The constructor creates the view model through the notifying
 * proxy creator before loading the XAML. Callers then use Attach to hand over an observer and a
 * model, and the model is passed on to the view model. When the window loads, the observer is
 * notified. Applying settings sets window placement and points the embedded settings link at this
 * window's persist id and category.
 */
using System;
using System.Windows;
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Jalvivex.ClientTerminal.Framework.Manager.Views;
using Jalvivex.ClientTerminal.Framework.Settings.Library;
using Jalvivex.ClientTerminal.Part.Settings.Common;

namespace Jalvivex.ClientTerminal.Part.ActivityLog
{
    /// <summary>
    /// Logique d'interaction pour ActivityLogWpfFormView.xaml
    /// </summary>
    public partial class ActivityLogWpfFormView : SettingsAwareWpfWindow, IActivityFormView {
        private IActivityLogObserver observer;
        private ActivityLogModel model;

        public ActivityLogWpfFormView() {
            ViewModel = AutoNotifyPropertyChangedProxyCreator.Instance.Create<ActivityLogViewModel>(new object[] { this });
            InitializeComponent();
            Loaded += OnActivityLogWpfFormViewLoaded;
        }

        public ActivityLogViewModel ViewModel { get; private set; }

        private void OnActivityLogWpfFormViewLoaded(object sender, RoutedEventArgs e) {
            // Attach must run before the window loads, because the observer is used here without a
            // null check.
            observer.HandleViewLoaded();
        }

        public void ApplySettings(ActivityLogSettings settings) {
            if (ReferenceEquals(settings, null)) return;

            ApplySettings(settings.WindowSettings);

            LinkSettingsView.ViewModel.SelectedPersistId = settings.PersistId;
            // Matches the group item id that the settings installer shows for this window.
            LinkSettingsView.ViewModel.SelectedCategoryId = "ActivityLog";
        }

        public void Attach(IActivityLogObserver activityLogObserver, ActivityLogModel activityLogModel) {
            observer = activityLogObserver;
            model = activityLogModel;
            ViewModel.Attach(model);
        }

        public void Detach() {
            observer = null;
        }

        void IWindowOperations.Close() {
            Close();
        }

        event EventHandler IWindowOperations.Activated {
            add { Activated += value; }
            remove { Activated -= value; }
        }
    }
}
