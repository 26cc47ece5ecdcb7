/*
 * Finds or creates the execution service for the current trader or for a subordinate trader id.
 * AddEngaged and RemoveEngaged attach and detach callbacks for execution services added and
 * removed, keyed by trader id.
 */
using System;
using System.Collections.Generic;

namespace Jalvivex.ClientApi.Exec
{
    public interface IExecutionServiceRouter
    {
        IExecutionService FindOrAddCurrentTraderExecutionService();
        IExecutionService FindOrAddSubordinatedTraderExecutionService(string traderId);
        void AddEngaged(Action<string,IExecutionService> onAddExecutionService, Action<string> onRemoveExecutionService);
        void RemoveEngaged(Action<string, IExecutionService> onAddExecutionService, Action<string> onRemoveExecutionService);
        ICollection<string> ServicedLoweredTraders { get; }
    }
}
