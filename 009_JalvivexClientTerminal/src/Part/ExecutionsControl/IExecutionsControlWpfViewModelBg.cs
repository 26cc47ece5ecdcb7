/*
 * Background-side calls for executions, each flagged IsAsync. They apply new settings, react to an
 * execution reset and to an arriving order execution, and load the executions that already exist.
 */
using Jalvivex.ClientApi.Exec.Events;
using Jalvivex.ClientTerminal.Framework.Threading.Dispatcher;
using Jalvivex.ClientTerminal.Framework.Threading.Resolution;

namespace Jalvivex.ClientTerminal.Part.ExecutionsControl
{
    public interface IExecutionsControlWpfViewModelBg
    {
        [IsAsync]
        void ApplySettingsImpl(IExecutionsControlSettingsFrontend newsettings);

        [IsAsync]
        void OnResetExecutionServiceExecutionReset(object sender, ExecutionResetEventArgs e);

        [IsAsync]
        void OnExecutionQueryServiceOrderExecutionArrived(object sender, OrderExecutionArrivedEventArgs e);

        [IsAsync]
        void LoadExistingExecutions();
    }
}
