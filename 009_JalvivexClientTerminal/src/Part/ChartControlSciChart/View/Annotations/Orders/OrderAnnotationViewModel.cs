using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations.PriceLine;
using Jalvivex.Common.Transport.Tcp.Messages.Data;

namespace Jalvivex.ClientTerminal.Part.ChartControlSciChart.View.Annotations.Orders
{
    /// <summary>
    /// Line of one active order at its lot-converted price: a buy line for buys, a sell line
    /// otherwise. IsCanceling marks the order whose cancel the line asks for.
    /// </summary>
    public class OrderAnnotationViewModel : PriceLineViewModel
    {
        private bool isCanceling;

        public OrderAnnotationViewModel(IReadonlyOrder order, double lotSize)
            : base(order.Side == Side.Buy ? new BuyOrderAnnotation() : (OrderAnnotation)new SellOrderAnnotation())
        {
            Model = AutoNotifyPropertyChangedProxyCreator.Instance.Create<OrderAnnotationModel>();
            Update(order, lotSize);
        }

        public OrderAnnotationModel Model { get; }

        public bool IsCanceling
        {
            get { return isCanceling; }
            set
            {
                isCanceling = value;
                RaisePropertyChanged(nameof(IsCanceling));
            }
        }

        /// <summary>
        /// A null order leaves the line where it is, marked empty.
        /// </summary>
        public void Update(IReadonlyOrder order, double lotSize)
        {
            Model.Update(order, lotSize);
            if (!Model.IsEmpty)
                Draw(Model.LotSizeConvertedPrice);
        }

        public void UpdateLotSize(double lotSize)
        {
            Model.UpdateLotSize(lotSize);
            Draw(Model.LotSizeConvertedPrice);
        }

        /// <summary>
        /// The line is drawn at the price times the lot size, so the order price is the line's
        /// level divided by it.
        /// </summary>
        public override double GetPrice() => base.GetPrice() / Model.LotSize;
    }
}
