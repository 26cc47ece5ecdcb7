/*
 * Settings window whose view model is created as an auto-notifying proxy tied to this window, then
 * connected to the settings, hotkey, conflict and destination services through Attach. Saved
 * settings restore only the window layout. The expander handlers give an accordion effect:
 * expanded expanders are remembered and the others collapsed. Close and Activated are exposed
 * through the window operations interface.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Jalvivex.ClientApi.Exec;
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Jalvivex.ClientTerminal.Framework.Hotkeys;
using Jalvivex.ClientTerminal.Framework.Hotkeys.Conflicts;
using Jalvivex.ClientTerminal.Framework.Manager.Views;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Part.Settings.Common;

namespace Jalvivex.ClientTerminal.Part.SettingsForm
{
    /// <summary>
    ///     Interaction logic for SettingsFormView.xaml
    /// </summary>
    public partial class SettingsFormView : SettingsAwareWpfWindow, ISettingsFormView
    {
        public SettingsFormViewModel ViewModel { get; private set; }

        public SettingsFormView()
        {
            // Created before InitializeComponent, so the property is already set when the markup
            // loads.
            ViewModel = AutoNotifyPropertyChangedProxyCreator.Instance.Create<SettingsFormViewModel>(this);
            InitializeComponent();
        }

        public void ApplySettings(SettingsFormSettings savedSettings)
        {
            // Only the window part of the saved settings is applied here, through the inherited
            // overload.
            ApplySettings(savedSettings.WindowSettings);
        }

        public void Attach(ISettingsManager settingsManager, IHotkeyManager hotkeyManager, IHotkeyConflictService conflictService, IDestinationsProvider destinationsProvider)
        {
            ViewModel.Attach(settingsManager, hotkeyManager, conflictService, destinationsProvider);
        }

        private readonly HashSet<object> expanders = new HashSet<object>();

        /// <summary>
        /// Example: with A and B tracked and B expanding, A gets IsExpanded false, leaving only B
        /// open.
        /// </summary>
        private void OnExpanded(object sender, RoutedEventArgs e)
        {
            if (!expanders.Contains(sender))
                expanders.Add(sender);
            foreach (var item in expanders)
            {
                if (item != sender)
                    ((Expander)item).IsExpanded = false;
            }
        }

        /// <summary>
        /// Unloaded expanders leave the set so later expansions no longer touch them.
        /// </summary>
        private void OnExpanderUnloaded(object sender, RoutedEventArgs e)
        {
            if (expanders.Contains(sender))
                expanders.Remove(sender);
        }

        #region IWindowOperations Members

        void IWindowOperations.Close()
        {
            Close();
        }

        /// <summary>
        /// Subscriptions pass straight through to the window's own Activated event.
        /// </summary>
        event EventHandler IWindowOperations.Activated
        {
            add { Activated += value; }
            remove { Activated -= value; }
        }

        #endregion
    }
}
