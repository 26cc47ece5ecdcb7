/*
 * Raises ExecutionReset when execution state is reset.
 */
using System;
using Jalvivex.ClientApi.Exec.Events;

namespace Jalvivex.ClientApi.Exec
{
    public interface IResetExecutionService
    {
        event EventHandler<ExecutionResetEventArgs> ExecutionReset;
    }
}
