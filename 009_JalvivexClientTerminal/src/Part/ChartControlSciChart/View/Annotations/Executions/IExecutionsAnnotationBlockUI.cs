/*
 * UI-side execution markers. AddExecution pairs each execution with a Level1Quote, and both
 * methods are marked IsAsync.
 */
using Jalvivex.ClientTerminal.Framework.Threading.Dispatcher;
using Jalvivex.ClientTerminal.Framework.Threading.Resolution;
using Jalvivex.Common.Transport.Tcp.Messages.Data;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations.Executions
{
    public interface IExecutionsAnnotationBlockUI
    {
        [IsAsync]
        void AddExecution(IReadonlyExecution execution, Level1Quote level1Quote);

        [IsAsync]
        void ClearItems();
    }
}
