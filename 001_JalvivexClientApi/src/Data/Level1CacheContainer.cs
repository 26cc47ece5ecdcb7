/*
 * Fetches a ticker's lot size once, on first access, and shares the result. The first read of
 * LotSizeTask runs RequestLevel1Quote through a thread-safe Lazy, asks the push provider for the
 * Level1 quote and returns a task. OnLevel1Quote completes that task with the quote's lot size,
 * wrapped by TimeoutAfter with the 1000 timeout and the default of 1.
 */
using System;
using System.Threading.Tasks;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using TaskFactory = Jalvivex.Common.Threading.Tasks.TaskFactory;

namespace Jalvivex.ClientApi.Data
{
    public class Level1CacheContainer
    {
        private readonly string ticker;
        private readonly ILevel1PushProvider level1Provider;
        private readonly Lazy<Task<double>> lazyInitializer;
        private readonly TaskCompletionSource<double> retrievalTask = new TaskCompletionSource<double>();
        private const double DefaultLotSize = 1;
        private const int Timeout = 1000;
        
        public Level1CacheContainer(string ticker, ILevel1PushProvider level1Provider)
        {
            this.ticker = ticker;
            this.level1Provider = level1Provider;
            // isThreadSafe true means concurrent first reads run RequestLevel1Quote only once and
            // every caller gets the same task.
            lazyInitializer = new Lazy<Task<double>>(RequestLevel1Quote, true);
        }
        
        private Task<double> RequestLevel1Quote()
        {
            level1Provider.FindLevel1Quote(ticker, OnLevel1Quote);
            const double defaultLotSize = DefaultLotSize;
            return TaskFactory.TimeoutAfter(retrievalTask.Task, Timeout, defaultLotSize);
        }

        private void OnLevel1Quote(string s, Level1Quote quote)
        {
            // The callback completes retrievalTask, which RequestLevel1Quote has already handed to
            // TimeoutAfter.
            retrievalTask.SetResult(quote.LotSize);
        }

        public Task<double> LotSizeTask { get { return lazyInitializer.Value;} }
    }
}
