/*
 * Specializes the history data provider for DateTime-keyed OHLC points and adds GetData, which
 * returns a cancelable task with the data between two times.
 */
using System;
using Jalvivex.Common.Data.Generic.Provider;
using Jalvivex.Common.Data.Generic.Provider.Request;
using Jalvivex.Common.Threading.Tasks;

namespace Jalvivex.ClientApi.Data.NewHistory.Ohlc
{
    public interface IOhlcDataProvider : IHistoryDataProvider<DateTime, OhlcDataPoint, OhlcProviderSettings>
    {
        CancelableTask<IDataResult<DateTime, OhlcDataPoint>> GetData(DateTime from, DateTime to);
    }
}
