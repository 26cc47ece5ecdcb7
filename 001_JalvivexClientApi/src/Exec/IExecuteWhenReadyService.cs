/*
 * Takes an action to run for a segment, market and login key; the service is IDisposable.
 */
using System;
using Jalvivex.Common.Domain;

namespace Jalvivex.ClientApi.Exec
{
    public interface IExecuteWhenReadyService : IDisposable
    {
        void ExecuteWhenReady(SegmentMarketAndLogin key, Action action);
    }
}
