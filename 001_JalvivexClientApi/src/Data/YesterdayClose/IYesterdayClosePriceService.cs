/*
 * Asynchronously fetches a ticker's previous close price as a nullable double.
 */
using System.Threading.Tasks;

namespace Jalvivex.ClientApi.Data.YesterdayClose
{
    public interface IYesterdayClosePriceService
    {
        Task<double?> RequestYesterdayClosePriceAsync(string ticker);
    }
}
