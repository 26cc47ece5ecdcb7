/*
 * Settings-aware window view for the execution server settings form, which exposes its embedded
 * settings control view.
 */
using Jalvivex.ClientTerminal.Framework.Manager.Views;
using Jalvivex.ClientTerminal.Part.ExecutionServerSettingsControl;
using Jalvivex.ClientTerminal.Part.Settings.Common;

namespace Jalvivex.ClientTerminal.Part.ExecutionServerSettingsForm
{
    public interface IExecutionServerSettingsFormView : IWindowView, ISettingsAwareForm
    {
        ExecutionServerSettingsControlView ExecutionServerSettingsView { get; }
    }
}
