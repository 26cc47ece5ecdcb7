/*
 * A WPF window that hosts the alert rules and alert history controls declared in its XAML and
 * hands them out through IAlertTablesFormView. Incoming settings are split between the base window
 * and the view model.
 */
using System;
using System.Windows.Controls;
using Jalvivex.ClientTerminal.Framework.Manager.Views;
using Jalvivex.ClientTerminal.Part.Alerts.View.History;
using Jalvivex.ClientTerminal.Part.Alerts.View.Rules;
using Jalvivex.ClientTerminal.Part.Settings.Common;
using NLog;

namespace Jalvivex.ClientTerminal.Part.Alerts.View
{
    public partial class AlertTablesFormWpfView : SettingsAwareWpfWindow, IAlertTablesFormView
    {
        #region Constructors and fields

        public AlertTablesFormWpfView()
        {
            // This runs before InitializeComponent, so the view model already exists when the XAML
            // content is built.
            ViewModel = AlertTablesFormViewModel.Create();

            InitializeComponent();
        }

        #endregion

        public AlertTablesFormViewModel ViewModel { get; }

        #region Implementation of ISettingsAwareWpfWindow

        public void ApplySettings(AlertTablesFormSettings settings)
        {
            // The base class gets only the window part, while the view model receives the whole
            // settings object.
            base.ApplySettings(settings.WindowSettings);

            ViewModel.ApplySettings(settings);
        }

        #endregion

        #region IAlertTablesFormView Members

        public AlertRulesControlWpfView GetRulesControl()
        {
            return this.AlertRulesControl;
        }

        public AlertsHistoryControlWpfView GetHistoryControl()
        {
            return this.AlertsHistoryControl;
        }

        #endregion

        #region IWindowOperations Members

        void IWindowOperations.Close()
        {
            // This resolves to the window's own Close, not this explicit member, so there is no
            // recursion.
            Close();
        }

        event EventHandler IWindowOperations.Activated
        {
            // Interface subscribers attach directly to the window's Activated event.
            add { Activated += value; }
            remove { Activated -= value; }
        }

        #endregion
    }
}
