/*
 * Runs one-shot actions at or after a given UTC time. The constructor registers CheckJobs with the
 * timer service at a one-second interval. On each tick, CheckJobs takes the due jobs out of the
 * concurrent dictionary and starts each one on a new task. A job whose time has already passed
 * when it is added runs at once and is never stored. After Dispose unregisters the handler, stored
 * jobs no longer fire.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Jalvivex.ClientApi.Timer;
using Jalvivex.Common.Time;
using NLog;

namespace Jalvivex.ClientApi.Schedule
{
    /// <inheritdoc cref="IScheduleService" />
    public class ScheduleService : IScheduleService, IDisposable
    {
        private readonly ITimeService timeService;
        private readonly ITimerService timerService;
        /// <summary>
        /// Polling resolution: a stored job fires on the first tick at or after its schedule time,
        /// so it can run up to about one interval late.
        /// </summary>
        private readonly TimeSpan interval = TimeSpan.FromSeconds(1);
        private readonly ConcurrentDictionary<Guid, Job> jobs = new ConcurrentDictionary<Guid, Job>();

        private struct Job
        {
            public Guid Id { get; set; }
            public Action JobAction { get; set; }
            public DateTimeOffset ScheduleTime { get; set; }
        }

        public ScheduleService(ITimeService timeService, ITimerService timerService)
        {
            this.timeService = timeService;
            this.timerService = timerService;
            // The same interval and delegate must be passed to RemoveHandler in Dispose for the
            // unregistration to match.
            this.timerService.AddHandler(interval, CheckJobs);
        }

        public void Dispose()
        {
            this.timerService.RemoveHandler(interval, CheckJobs);
        }

        /// <summary>
        /// Adds scheduled job with <paramref name="jobAction"/> execution at <paramref name="scheduleTimeUtc"/> UTC time <br/>
        /// When <paramref name="scheduleTimeUtc" /> is passed, schedules <paramref name="jobAction" /> immediate run
        /// </summary>
        /// <param name="scheduleTimeUtc">UTC time to execute attached action</param>
        /// <param name="jobAction">Job's action</param>
        /// <returns>Job id</returns>
        public Guid AddJob(DateTimeOffset scheduleTimeUtc, Action jobAction)
        {
            // The id is returned even when the action runs immediately, but such an id is never
            // stored, so TryRemoveJob on it returns false.
            var id = Guid.NewGuid();

            // Execute action immediately if time has expired
            if (scheduleTimeUtc < this.timeService.GetUtcTime())
            {
                // The comparison is strict, so a time equal to the current clock is stored and
                // runs on the next tick instead.
                ExecuteAction(jobAction);
                return id;
            }

            var job = new Job
            {
                Id = id,
                JobAction = jobAction,
                ScheduleTime = scheduleTimeUtc
            };

            // With a fresh Guid this fails only on a Guid collision.
            if (!this.jobs.TryAdd(id, job))
            {
                throw new InvalidOperationException("Can't schedule job. Looks like job with same id already exists");
            }

            return id;
        }

        public bool TryRemoveJob(Guid jobId)
        {
            return this.jobs.TryRemove(jobId, out _);
        }

        private void CheckJobs(object sender, EventArgs eventArgs)
        {
            var triggeredJobs = new List<Job>();

            // The query is lazy and calls GetUtcTime once per job, so the cutoff can advance while
            // it runs. The Values property returns a snapshot, so concurrent adds and removes do
            // not break the enumeration.
            var jobsToExecute = this.jobs.Values
                .Where(j => j.ScheduleTime <= this.timeService.GetUtcTime())
                .Select(j => j.Id);
            foreach (var jobId in jobsToExecute)
            {
                // remove may have already been performed by other thread
                if (this.jobs.TryRemove(jobId, out var job))
                {
                    triggeredJobs.Add(job);
                }
            }

            // Actions start only after all removals, so none of them runs while the dictionary is
            // still being scanned.
            foreach (var job in triggeredJobs)
            {
                ExecuteAction(job.JobAction);
            }
        }

        /// <summary>
        /// The task is not awaited, so an exception in the action stays in that task and never
        /// reaches the timer callback or AddJob.
        /// </summary>
        private static void ExecuteAction(Action action) => new TaskFactory().StartNew(action);

        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
    }
}
