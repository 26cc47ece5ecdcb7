/*
 * Applies stored settings to settings-aware windows and tracks which of them are open. Windows
 * built through CreateWindowWithSettings get settings in that method; windows announced by the
 * close/minimize manager's WindowAdded event get them in OnWindowAdded, and a per-thread flag
 * keeps the two from both applying. When a window's presenter is disposed, its settings are saved
 * and it leaves OpenWindows, until the application closes. Each add or remove sends the number of
 * open windows of that window's type as a metric.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using Jalvivex.ClientApi.Service;
using Jalvivex.ClientTerminal.Framework.Manager;
using Jalvivex.ClientTerminal.Framework.Manager.Views;
using Jalvivex.ClientTerminal.Framework.Settings.Applier;
using Jalvivex.Common.Utils;

namespace Jalvivex.ClientTerminal.Framework.Settings
{
    public class WindowSettingsManager : IWindowSettingsManager
    {
        private readonly ISettingsManager settingsManager;
        private readonly IWindowManager windowManager;
        private readonly ICloseMinimizeManager closeMinimizeManager;
        private readonly IMetricsSender metricsSender;
        private bool applicationClosed;
        private readonly ObservableCollection<ISettingsAwareWindow> openWindows = new ObservableCollection<ISettingsAwareWindow>();
        /// <summary>
        /// True only while CreateWindowWithSettings runs on this thread, so a WindowAdded raised on
        /// the same thread during creation skips its own settings lookup.
        /// </summary>
        private readonly ThreadLocal<bool> creatingWindow = new ThreadLocal<bool>();

        public WindowSettingsManager(ISettingsManager settingsManager, IWindowManager windowManager, ICloseMinimizeManager closeMinimizeManager, IMetricsSender metricsSender)
        {
            this.settingsManager = settingsManager;
            this.windowManager = windowManager;
            this.closeMinimizeManager = closeMinimizeManager;
            this.metricsSender = metricsSender;
            closeMinimizeManager.WindowAdded += OnWindowAdded;
            closeMinimizeManager.ApplicationClosed += OnApplicationClosed;
        }

        public ObservableCollection<ISettingsAwareWindow> OpenWindows { get { return openWindows; } }

        public ISettingsAwareWindow CreateWindowWithSettings(Type presenterType, Dictionary<string, object> parameters, String categoryId, String persistId)
        {
            creatingWindow.Value = true;
            try
            {
                var window = windowManager.Get(presenterType, parameters);
                var settingsAware = window as ISettingsAwareWindow;
                if (settingsAware == null)
                    throw new InvalidOperationException("Can't create window of type " + window.GetType().Name + " with settings, because it's not settings aware.");

                var settings = settingsManager.GetSettings(presenterType, categoryId, persistId);
                ApplierExtensions.ApplySettings(settingsAware, settings);

                return settingsAware;
            }
            finally
            {
                // Reset in finally so a failed creation does not leave this thread skipping
                // settings for later windows.
                creatingWindow.Value = false;
            }
        }

        private void OnWindowAdded(object sender, WindowChangedEventArgs e)
        {
            var window = e.Window as ISettingsAwareWindow;
            if (window == null)
                return;
            // Subscribed for every settings-aware window, including those created through
            // CreateWindowWithSettings, so each one is saved when its presenter is disposed.
            window.PresenterDisposing += OnSettingsAwarePresenterDisposing;
            if (!creatingWindow.Value)
            {
                var settings = settingsManager.GetSettings(window.GetType(), window.CategoryId, window.PersistId);
                // A window with no id gets a free id from the storage, prefixed with its type
                // name, and its settings are copied under that id before being applied.
                if(window.PersistId == null)
                {
                    var persistId = settingsManager.Storage.GetFreePersistId(window.GetType().Name);
                    settings.Copy(persistId);
                }
                ApplierExtensions.ApplySettings(window, settings);
            }

            // Locking around both the add and the count makes the metric reflect the collection
            // right after this change.
            lock (openWindows)
            {
                openWindows.Add(window);
                SendWindowsCountMetric(window);
            }
        }

        private void SendWindowsCountMetric(ISettingsAwareWindow aware)
        {
            var type = aware.GetType();
            // Counted by exact runtime type, so subclasses count separately. Example: two open
            // windows of one type send "WindowsCount.<TypeName>" with 2, and closing one sends 1.
            var count = openWindows.Count(x => x.GetType() == type);
            metricsSender.SendMetric("WindowsCount." + type.Name, count);
        }

        private void OnApplicationClosed(object sender, EventArgs e)
        {
            // From here on, disposing presenters neither save settings nor shrink OpenWindows, and
            // new windows are no longer picked up.
            applicationClosed = true;
            closeMinimizeManager.WindowAdded -= OnWindowAdded;
        }
        private void OnSettingsAwarePresenterDisposing(object obj)
        {
            if (applicationClosed)
                return;
            var window = obj as ISettingsAwareWindow;
            if (window == null)
                return;
            var settings = window.GetSettings();
            if (settings == null)
                return;

            settings.Save();
            lock (openWindows)
            {
                openWindows.Remove(window);
                SendWindowsCountMetric(window);
            }
        }
    }
}
