/*
 * Backs a replace-order dialog. Initialize clones the given order, sets the currency and which
 * price fields are editable, and subscribes to level 1 quotes for its symbol. For markets where
 * IsLotSizeConvertable is true, prices are shown per lot: the stored price times the lot size from
 * the latest quote, and 0 until a quote arrives. The command sends the clone's price and trigger
 * price to the execution service and shuts the view. Detach drops the service and the quote
 * subscription.
 */
using System;
using System.Windows.Input;
using Castle.Core;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.ClientApi.Data;
using Jalvivex.ClientApi.Exec;
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Jalvivex.ClientTerminal.Framework.Wpf.Commands;
using Jalvivex.Common.Utils;
using Jalvivex.Config.Enums;
using NLog;

namespace Jalvivex.ClientTerminal.Part.ReplaceOrderControl
{
    [Interceptor(typeof(AutoNotifyPropertyChangedInterceptor))]
    public abstract class ReplaceOrderControlViewModel : AutoNotifyBaseClass
    {
        private readonly IReplaceOrderControlView view;
        private IExecutionService executionService;
        private readonly ICommand replaceOrderCommand;
        private IDisposable disposableObject;
        /// <summary>
        /// A clone of the order passed to Initialize, so edits here do not change the caller's
        /// order object.
        /// </summary>
        private Order order;
        /// <summary>
        /// Set only by quotes, and reset to null in Initialize so a lot size from a previous symbol
        /// is not reused.
        /// </summary>
        private double? lotSize;

        protected ReplaceOrderControlViewModel(IReplaceOrderControlView view)
        {
            this.view = view;
            replaceOrderCommand = new SimpleDelegateCommand(OnReplaceOrder);
        }

        public ICommand ReplaceOrderCommand => replaceOrderCommand;

        /// <summary>
        /// Sends the clone's current Price and TriggerPrice, which hold the values entered through
        /// the price properties.
        /// </summary>
        private void OnReplaceOrder(ICommand sender, object commandparameter)
        {
            executionService.ReplaceOrder(order.Id, order.Price, order.TriggerPrice);
            view.Shutdown();
        }

        public virtual double PriceIncrement { get; set; }

        public virtual bool IsPriceEnabled { get; set; }

        public virtual bool IsStopPriceEnabled { get; set; }

        public virtual Currencies CurrentCurrency { get; set; }

        /// <summary>
        /// Returns 0 with no order or, for convertible markets, before the first quote. Example:
        /// stored price 0.5 with lot size 100 shows 50.
        /// </summary>
        public double OrderPrice
        {
            get
            {
                if (order == null) return 0;
                if (order.Market.IsLotSizeConvertable())
                {
                    if (!lotSize.HasValue) return 0;
                    return order.Price * lotSize.Value;
                }
                return order.Price;
            }
            // Reverses the getter: entering 50 with lot size 100 stores 0.5. Before a quote
            // arrives, a convertible market stores 0 and drops the entry. The setter reads order
            // without a null check, so Initialize must run first.
            set
            {
                if (order.Market.IsLotSizeConvertable())
                {
                    if (!lotSize.HasValue)
                    {
                        order.Price = 0;
                        return;
                    }
                    order.Price = value/lotSize.Value;
                }
                else
                {
                    order.Price = value;
                }
            }
        }

        /// <summary>
        /// Uses the same per-lot conversion as OrderPrice, applied to TriggerPrice.
        /// </summary>
        public double OrderTriggerPrice
        {
            get
            {
                if (order == null) return 0;
                if (order.Market.IsLotSizeConvertable())
                {
                    if (!lotSize.HasValue) return 0;
                    return order.TriggerPrice * lotSize.Value;
                }
                return order.TriggerPrice;
            }
            set
            {
                if (order.Market.IsLotSizeConvertable())
                {
                    if (!lotSize.HasValue)
                    {
                        order.TriggerPrice = 0;
                        return;
                    }
                    order.TriggerPrice = value / lotSize.Value;
                }
                else
                {
                    order.TriggerPrice = value;
                }
            }
        }

        private void UpdateOrder(Order newOrder)
        {
            order = newOrder;
            RaisePropertyChanged(() => OrderPrice);
            RaisePropertyChanged(() => OrderTriggerPrice);
        }

        /// <summary>
        /// The old quote subscription is cancelled and lotSize cleared before the new subscription.
        /// As a result, only quotes for this order's symbol set the lot size.
        /// </summary>
        public void Initialize(IExecutionService executionService, IReadonlyOrder order, ILevel1PushProvider provider)
        {
            this.executionService = executionService;
            UpdateOrder(order.Clone());
            SetCurrentCurrency(order.Symbol.GetMarket());
            SetOrderDependentFields(order.OrderType);
            CancelL1QSubscription();
            lotSize = null;
            disposableObject = provider.FindLevel1Quote(order.Symbol, OnLevel1Quote);
        }

        /// <summary>
        /// For convertible markets the increment is scaled to per-lot units. Example: increment
        /// 0.01 with lot size 100 gives 1.0.
        /// </summary>
        private void OnLevel1Quote(string ticker, Level1Quote quote)
        {
            if (quote.Market.IsLotSizeConvertable())
            {
                PriceIncrement = quote.PriceIncrement*quote.LotSize;
            }
            else
            {
                PriceIncrement = quote.PriceIncrement;
            }
            lotSize = quote.LotSize;
            // The notifications come after lotSize is stored, so the displayed prices are
            // recomputed with the new lot size.
            RaisePropertyChanged(() => OrderPrice);
            RaisePropertyChanged(() => OrderTriggerPrice);
        }

        private void CancelL1QSubscription()
        {
            if (disposableObject != null)
            {
                disposableObject.Dispose();
                disposableObject = null;
            }
        }

        /// <summary>
        /// After this, the replace command would call a null service until Initialize runs again.
        /// </summary>
        public void Detach()
        {
            executionService = null;
            CancelL1QSubscription();
        }

        /// <summary>
        /// Limit-type orders edit only the price, Stop orders edit only the trigger price, and
        /// StopLimit orders edit both. Every other type edits neither.
        /// </summary>
        private void SetOrderDependentFields(OrderType orderType)
        {
            switch (orderType)
            {
                case OrderType.Limit:
                case OrderType.MarketAndLimitSession:
                case OrderType.LimitOnOpen:
                    IsPriceEnabled = true;
                    IsStopPriceEnabled = false;
                    break;
                case OrderType.Stop:
                    IsPriceEnabled = false;
                    IsStopPriceEnabled = true;
                    break;
                case OrderType.StopLimit:
                    IsPriceEnabled = true;
                    IsStopPriceEnabled = true;
                    break;
                default:
                    IsPriceEnabled = false;
                    IsStopPriceEnabled = false;
                    break;
            }
        }

        /// <summary>
        /// The currency comes from the order symbol's market.
        /// </summary>
        private void SetCurrentCurrency(MajorMarkets market)
        {
            CurrentCurrency = market.GetCurrency();
        }
    }
}
