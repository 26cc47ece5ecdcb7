/*
 * Schedules an action at a UTC time and returns a Guid that TryRemoveJob takes.
 */
using System;

namespace Jalvivex.ClientApi.Schedule
{
    public interface IScheduleService
    {
        Guid AddJob(DateTimeOffset scheduleTimeUtc, Action job);
        bool TryRemoveJob(Guid jobId);
    }
}
