/*
 * Holds the values an order line shows, converted by a lot size. Update takes a fresh order and
 * then calls UpdateLotSize, which recomputes the price and quantity from the stored Order.
 * UpdateLotSize alone can be called later to rescale without a new order.
 */
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Castle.Core;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations.Orders
{
    [Interceptor(typeof(AutoNotifyPropertyChangedInterceptor))]
    public class OrderAnnotationModel : AutoNotifyBaseClass
    {
        public virtual bool IsEmpty { get; protected set; }

        public virtual OrderType OrderType { get; protected set; }

        public virtual Side Side { get; protected set; }

        public virtual decimal Qnty { get; protected set; }

        public virtual IReadonlyOrder Order { get; protected set; }

        public double LotSize { get; protected set; }

        public double LotSizeConvertedPrice { get; protected set; }

        /// <summary>
        /// A null order only sets IsEmpty and returns, so Side, OrderType, Qnty and the converted
        /// price keep their last values.
        /// </summary>
        public void Update(IReadonlyOrder order, double lotSize)
        {
            Order = order;

            if (order == null)
            {
                IsEmpty = true;
                return;
            }

            if (IsEmpty)
            {
                IsEmpty = false;
            }

            Side = order.Side;
            OrderType = order.OrderType;

            UpdateLotSize(lotSize);
        }

        /// <summary>
        /// Reads the stored Order, so it needs a prior Update with a non-null order; a zero lotSize
        /// throws DivideByZeroException in the decimal division.
        /// </summary>
        public void UpdateLotSize(double lotSize)
        {
            LotSize = lotSize;

            // A price of zero falls back to the trigger price. Example: Price 0, TriggerPrice 1.25
            // and lotSize 100 give LotSizeConvertedPrice 125.
            var price = !Order.Price.Equals(0.0) ? Order.Price : Order.TriggerPrice;
            LotSizeConvertedPrice = price * LotSize;

            // Quantity is expressed in lots: Qty 500 with lotSize 100 gives Qnty 5.
            Qnty = (decimal)Order.Qty / (decimal)LotSize;
        }
    }
}
