/*
 * Keeps the alerts form's selected tab and the grid settings it shows in step with an
 * AlertTablesFormSettings object. ApplySettings hooks the settings' PropertyChanged, copies its
 * OpenTab into the selected tab and picks the rules or history grid settings. From then on, a tab
 * change in the view writes OpenTab back, swaps GridSettings and raises notifications for the
 * tab-dependent properties. A change on the settings object makes the form re-read OpenTab.
 * Instances come from Create, which builds an intercepted proxy of this abstract class.
 */
using System;
using Castle.Core;
using Jalvivex.ClientTerminal.CustomControl.Grid;
using Jalvivex.ClientTerminal.Framework;
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Jalvivex.ClientTerminal.Framework.Settings;

namespace Jalvivex.ClientTerminal.Part.Alerts.View
{
    [Interceptor(typeof(AutoNotifyPropertyChangedInterceptor))]
    public abstract class AlertTablesFormViewModel : AutoNotifyBaseClass, IDisposable
    {
        public static AlertTablesFormViewModel Create()
        {
            return AutoNotifyPropertyChangedProxyCreator.Instance.Create<AlertTablesFormViewModel>();
        }

        public string Title => Strings.T("Alerts");

        public virtual IDataGridSettingsFrontend GridSettings { get; set; }
        /// <summary>
        /// An index with no matching AlertTablesTab member still casts, and UpdateGridSettings then
        /// leaves GridSettings as it was.
        /// </summary>
        public AlertTablesTab SelectedTab { get => (AlertTablesTab) SelectedTabIndex; set => SelectedTabIndex = (int) value; }
        public bool CanCreateRule => SelectedTab == AlertTablesTab.Active;

        private int _selectedTabIndex;

        public int SelectedTabIndex
        {
            get => _selectedTabIndex;
            set
            {
                _selectedTabIndex = value;
                // Runs on every assignment, even with an unchanged value, so each set writes
                // OpenTab and raises the notifications again.
                OnSelectedTabChanged();
            }
        }

        public virtual void Dispose()
        {
            // Unhooks the settings so they no longer hold a reference to this form through the
            // event.
            if (_savedSettings != null)
                _savedSettings.PropertyChanged -= OnSavedSettingsPropertyChanged;
        }

        private AlertTablesFormSettings _savedSettings;

        public void ApplySettings(AlertTablesFormSettings settings)
        {
            if (_savedSettings != null)
                _savedSettings.PropertyChanged -= OnSavedSettingsPropertyChanged;
            // The settings must not be null, because the next line subscribes to them.
            _savedSettings = settings;
            _savedSettings.PropertyChanged += OnSavedSettingsPropertyChanged;
            UpdateTab();
            UpdateGridSettings();
        }
        
        private void UpdateGridSettings()
        {
            switch (_savedSettings.OpenTab)
            {
                case AlertTablesTab.Active:
                    GridSettings = _savedSettings.RulesGridSettings.GridSettings;
                    break;
                case AlertTablesTab.History:
                    GridSettings = _savedSettings.HistoryGridSettings.GridSettings;
                    break;
            }
            // Raised even when OpenTab matched neither case and GridSettings kept its old value.
            RaisePropertyChanged(() => GridSettings);
        }

        private void UpdateTab()
        {
            var newTab = _savedSettings.OpenTab;
            // The guard stops the setter from writing the same tab back to the settings and
            // re-raising notifications when nothing moved.
            if (SelectedTab == newTab) return;
            SelectedTabIndex = (int) newTab;
        }

        private void OnSelectedTabChanged()
        {
            // Before ApplySettings, a tab change only updates the field and raises no
            // notifications.
            if (_savedSettings == null)
                return;
            _savedSettings.OpenTab = SelectedTab;
            UpdateGridSettings();
            RaisePropertyChanged("SelectedTab");
            RaisePropertyChanged("SelectedTabIndex");
            RaisePropertyChanged("CanCreateRule");
        }

        private void OnSavedSettingsPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            UpdateTab();
        }
    }
}
