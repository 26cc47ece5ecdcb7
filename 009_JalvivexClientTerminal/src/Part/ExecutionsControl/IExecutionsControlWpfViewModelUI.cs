/*
 * Filterable UI that adds an execution row and removes one by index.
 */
using Jalvivex.ClientTerminal.Framework.Filter;

namespace Jalvivex.ClientTerminal.Part.ExecutionsControl
{
    public interface IExecutionsControlWpfViewModelUI : IFilterableUI
    {
        void AddExecution(ExecutionRow row);
        void RemoveExecutionAt(int index);
    }
}
