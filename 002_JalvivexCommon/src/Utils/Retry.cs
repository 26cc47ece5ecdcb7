/*
 * Re-runs an operation, sleeping between attempts, until it succeeds, a retry condition turns
 * false, or the attempt limit is reached. A factory, While or WhileException, fixes what causes a
 * retry. The fluent setters then set the limit and delay policy on that same instance, and Do,
 * Get, GetAsync or DoAsync run the loop. All four loops share HandleException, which decides
 * whether a failure ends the run, and Sleep, which waits and computes the next delay. Sleep blocks
 * the thread with Thread.Sleep, even inside the async methods.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using NLog;

namespace Jalvivex.Common.Utils
{
    public class Retry
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly Func<Exception, bool> _isIgnoredException;
        private readonly Func<bool> _retryCondition;
        private readonly string _additionalInfoIfFailed;

        /// <summary>
        /// Stays 0 unless NotMoreThan is called; attempts start at 1, so the last-attempt checks
        /// then never match, and only the condition or the exception filter ends the loop.
        /// </summary>
        private uint _maxTryCount;
        private TimeSpan _minInterval;
        /// <summary>
        /// Null means the delay has no upper bound.
        /// </summary>
        private TimeSpan? _maxInterval;
        /// <summary>
        /// Null keeps the delay constant at _minInterval.
        /// </summary>
        private CalculateIntervalIncreaseDelegate _calculateIntervalIncrease;

        /// <summary>
        /// Returns the amount added to the delay after each sleep, given the attempt number, the
        /// delay just slept and the configured minimum.
        /// </summary>
        private delegate TimeSpan CalculateIntervalIncreaseDelegate(uint attempt, TimeSpan previousDelay, TimeSpan minDelay);

        private Retry(Func<Exception, bool> isIgnoredException, Func<bool> retryCondition, string additionalInfoIfFailed)
        {
            _isIgnoredException = isIgnoredException;
            _retryCondition = retryCondition;
            _additionalInfoIfFailed = additionalInfoIfFailed;
        }

        public static Retry While(Func<bool> retryCondition)
        {
            // The filter never ignores an exception, so any exception ends the run at once and
            // only the condition drives retries.
            return new Retry(e => false, retryCondition, null);
        }

        public static Retry WhileException(Func<Exception, bool> isIgnoredException, string additionalInfoIfFailed = null)
        {
            // With no condition, the first successful call returns; only exceptions accepted by
            // the filter cause another attempt.
            return new Retry(isIgnoredException, null, additionalInfoIfFailed);
        }

        public Retry NotMoreThan(uint maxTryCount)
        {
            // Zero is raised to one, which means a single attempt with no retry.
            if (maxTryCount == 0)
            {
                maxTryCount = 1;
            }

            _maxTryCount = maxTryCount;

            return this;
        }

        public Retry WithInterval(TimeSpan interval)
        {
            _minInterval = interval;
            return this;
        }

        public Retry WithLinearGrowing(int linearCoef = 1)
        {
            // Each sleep adds minDelay times the coefficient and ignores attempt and
            // previousDelay; with 100 ms and coefficient 2 the sleeps are 100, 300, 500 ms and so
            // on.
            _calculateIntervalIncrease = (uint attempt, TimeSpan previousDelay, TimeSpan minDelay) =>
                TimeSpan.FromMilliseconds(minDelay.TotalMilliseconds * linearCoef);
            return this;
        }

        public Retry WithMaxInterval(TimeSpan maxInterval)
        {
            // The cap is applied after growth in Sleep, so the first sleep still uses the full
            // minimum; with 100 ms, linear coefficient 1 and a 250 ms cap the sleeps are 100, 200,
            // 250, 250 ms.
            _maxInterval = maxInterval;
            return this;
        }

        public void Do(Action operation)
        {
            // Wraps the action so that it reuses Get's loop; the returned true is discarded.
            Get(() =>
            {
                operation.Invoke();
                return true;
            });
        }

        public T Get<T>(Func<T> operation)
        {
            var interval = _minInterval;
            uint attempts = 1;

            while (true)
            {
                try
                {
                    var result = operation.Invoke();

                    // While the condition holds, the result is dropped and the operation runs
                    // again. This path counts toward _maxTryCount, and the last allowed attempt
                    // returns its result.
                    if (_retryCondition == null || !_retryCondition.Invoke() || attempts == _maxTryCount)
                        return result;
                }
                catch (Exception ex)
                {
                    // Either rethrows, which ends the loop, or logs and falls through to the sleep
                    // and the next attempt.
                    HandleException(ex, attempts, interval);
                }

                interval = Sleep(attempts, interval);
                attempts++;
            }
        }

        public async Task<T> GetAsync<T>(Func<Task<T>> operation)
        {
            var interval = _minInterval;
            uint attempts = 1;

            while (true)
            {
                try
                {
                    // Same flow as Get, but the sleep between attempts still blocks the current
                    // thread.
                    var result = await operation.Invoke();

                    if (_retryCondition == null || !_retryCondition.Invoke() || attempts == _maxTryCount)
                        return result;
                }
                catch (Exception ex)
                {
                    HandleException(ex, attempts, interval);
                }

                interval = Sleep(attempts, interval);
                attempts++;
            }
        }

        public async Task DoAsync(Func<Task> operation)
        {
            var interval = _minInterval;
            uint attempts = 1;

            while (true)
            {
                Logger.Debug("Retry DoAsync attempts: {0}", attempts);
                try
                {
                    await operation.Invoke().ConfigureAwait(false);

                    if (_retryCondition == null || !_retryCondition.Invoke() || attempts == _maxTryCount)
                    {
                        Logger.Debug("Retry DoAsync NO RETRY CONDITION. STOP");
                        return;
                    }
                }
                catch (Exception ex)
                {
                    Logger.Debug(ex, "Retry DoAsync Exception");
                    HandleException(ex, attempts, interval);
                }

                // A failure inside Sleep is only logged; the previous interval is kept and the
                // loop carries on, for example when Thread.Sleep rejects a negative interval.
                try
                {
                    interval = Sleep(attempts, interval);
                }
                catch (Exception ex)
                {
                    Logger.Debug(ex, "Retry DoAsync Sleep ERROR");
                }
                
                Logger.Debug("Retry DoAsync attempt finished {0}", attempts);
                attempts++;
            }
        }

        private void HandleException(Exception ex, uint attempts, TimeSpan interval)
        {
            // An exception the filter does not ignore ends the run on any attempt, and even an
            // ignored one ends it on the last allowed attempt.
            if (!_isIgnoredException(ex) || attempts == _maxTryCount)
            {
                if (attempts == _maxTryCount)
                {
                    Logger.Warn(ex, "Exception caught on last attempt {0}", attempts);
                }

                Logger.Debug(ex, "HandleException AggregateException");

                // Callers see the failure as an AggregateException whose inner exception is the
                // original one.
                throw new AggregateException(ex);
            }

            if (_additionalInfoIfFailed == null)
            {
                // The interval logged here is the one Sleep is about to wait.
                Logger.Warn(ex, "Exception caught on attempt {0} - will retry after delay {1}", attempts, interval);
            }
            else
            {
                Logger.Warn(ex, "{0}. Attempt {1} - will retry after delay {2}", _additionalInfoIfFailed, attempts, interval);
            }
        }

        private TimeSpan Sleep(uint attempts, TimeSpan interval)
        {
            // The sleep uses the interval before it grows, so growth only affects later attempts.
            Thread.Sleep(interval);

            if (_calculateIntervalIncrease != null)
            {
                interval += _calculateIntervalIncrease(attempts, interval, _minInterval);
            }

            if (_maxInterval != null)
            {
                if (interval > _maxInterval)
                {
                    interval = _maxInterval.Value;
                }
            }

            Logger.Debug("Retry Sleep interval {0}", interval);

            return interval;
        }
    }
}
