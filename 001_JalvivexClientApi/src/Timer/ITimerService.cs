/*
 * Registers and removes event handlers, each keyed by a time period.
 */
using System;

namespace Jalvivex.ClientApi.Timer
{
    public interface ITimerService
    {
        void AddHandler(TimeSpan period, EventHandler handler);
        void RemoveHandler(TimeSpan period, EventHandler handler);
    }
}
