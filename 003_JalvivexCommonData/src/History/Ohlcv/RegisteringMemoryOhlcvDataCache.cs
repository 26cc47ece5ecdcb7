/*
 * Memory OHLCV cache that adds itself to MemoryOhlcvDataCacheRegistry under its ticker when
 * constructed, so the registry's clears reach it.
 */
using System;

namespace Jalvivex.Common.Data.History.Ohlcv
{
    public class RegisteringMemoryOhlcvDataCache : MemoryOhlcvDataCache
    {
        public RegisteringMemoryOhlcvDataCache(string ticker, TimeSpan aggregationInterval)
            : base(aggregationInterval)
        {
            MemoryOhlcvDataCacheRegistry.Register(ticker, this);
        }
    }
}
