/*
 * A WPF settings window whose markup hosts an execution server settings control, which it exposes
 * to callers through its view interface.
 */
using System.Windows.Interop;
using Jalvivex.ClientTerminal.Framework.Hotkeys;
using Jalvivex.ClientTerminal.Framework.Manager;
using Jalvivex.ClientTerminal.Part.ExecutionServerSettingsControl;
using Jalvivex.ClientTerminal.Part.Settings.Common;
using Jalvivex.ClientTerminal.Framework.Manager.Views;
using Jalvivex.ClientTerminal.Framework.Wpf.App;

namespace Jalvivex.ClientTerminal.Part.ExecutionServerSettingsForm
{
    public partial class ExecutionServerSettingsFormView : SettingsAwareWpfWindow, IExecutionServerSettingsFormView
    {
        public ExecutionServerSettingsFormView()
        {
            // Loads the markup, which assigns the ExecutionServerSettingsControl field; until
            // then, the property below returns null.
            this.InitializeComponent();          
        }

        /// <summary>
        /// Returns the control instance that the markup created, so code holding only the interface
        /// can reach it.
        /// </summary>
        public ExecutionServerSettingsControlView ExecutionServerSettingsView => this.ExecutionServerSettingsControl;
  
    }
}
