/*
 * A plain holder for a bid and an ask price, both doubles.
 */
namespace Jalvivex.ClientApi.Data
{
    public class BestPrice
    {
        public double Bid { get; set; }
        public double Ask { get; set; }
    }
}
