/*
 * Holds a position's unrealized value, side, lot-scaled average price and lot-scaled quantity for
 * the position line. Update copies the raw values and then calls UpdateLotSize, which derives the
 * displayed price and quantity from them.
 */
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Castle.Core;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations.Positions
{
    [Interceptor(typeof(AutoNotifyPropertyChangedInterceptor))]
    public class PositionAnnotationModel : AutoNotifyBaseClass
    {
        /// <summary>
        /// The raw quantity and average price are kept here so UpdateLotSize can rescale the
        /// displayed values without being given the position again.
        /// </summary>
        private double _lotSize;
        private long _positionQnty;
        private double _positionAvgPrice;

        public virtual double Unrealized { get; set; }

        public virtual decimal Qnty { get; protected set; }

        public virtual PositionSide PositionSide { get; protected set; }

        public double AvgPrice { get; protected set; }

        public void Update(IReadonlyPosition position, double lotSize)
        {
            _positionQnty = position.Qnty;
            Unrealized = position.Unrealized;
            PositionSide = position.PositionSide;
            _positionAvgPrice = position.AvgPrice;

            UpdateLotSize(lotSize);
        }

        /// <summary>
        /// Example: raw average 0.5 and lotSize 100 give AvgPrice 50, and raw quantity 300 gives
        /// Qnty 3. A zero lot size throws DivideByZeroException in the decimal division.
        /// </summary>
        public void UpdateLotSize(double lotSize)
        {
            _lotSize = lotSize;

            AvgPrice = _positionAvgPrice * _lotSize;
            Qnty = (decimal)_positionQnty / (decimal)_lotSize;
        }
    }
}
