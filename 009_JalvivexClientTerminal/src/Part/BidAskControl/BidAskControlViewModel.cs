/*
 * Turns the bid/ask model into display prices, optionally scaled to lot prices. Attach stores a
 * link data service and a model, then subscribes to link changes, to bid/ask quotes routed through
 * the background resolver, and to level 1 quotes. Quotes update the model, and the model's Bid and
 * Ask changes are forwarded through the UI resolver as BidPrice and AskPrice notifications. Level
 * 1 quotes also supply the lot size and decimal count used for scaling, and settings switch lot
 * mode on or off. Detach undoes the subscriptions and disposes the settings applier and the
 * context resolution handle.
 */
namespace Jalvivex.ClientTerminal.Part.BidAskControl
{
    using System;
    using System.ComponentModel;
    using System.Linq.Expressions;

    using Castle.Core;

    using Jalvivex.ClientTerminal.Framework.AutoNotify;
    using Jalvivex.ClientTerminal.Framework.Threading;
    using Jalvivex.ClientTerminal.Framework.Threading.Resolution;
    using Jalvivex.ClientTerminal.Framework.Linkage.Data;
    using Jalvivex.ClientTerminal.Framework.Settings.Applier;

    using Jalvivex.ClientApi.Data.Events;
    using Jalvivex.Common.Transport.Tcp.Messages.Data;
    using Jalvivex.Common.Utils;

    [Interceptor(typeof(AutoNotifyPropertyChangedInterceptor))]
    public abstract class BidAskControlViewModel : AutoNotifyBaseClass, IBidAskControlViewModelUI, IBidAskControlViewModelBg
    {
        /// <summary>
        /// Property names are resolved once from expressions, so renaming a property keeps these
        /// comparisons and notifications in step.
        /// </summary>
        private static readonly string modelBidPropertyName = Property.NameOf<BidAskControlModel, double>(m => m.Bid);
        private static readonly string modelAskPropertyName = Property.NameOf<BidAskControlModel, double>(m => m.Ask);
        private static readonly string bidPricePropertyName = Property.NameOf<BidAskControlViewModel, double>(m => m.BidPrice);
        private static readonly string askPricePropertyName = Property.NameOf<BidAskControlViewModel, double>(m => m.AskPrice);
        private static readonly string priceDecimalPlacesPropertyName = Property.NameOf<BidAskControlViewModel, int>(m => m.PriceDecimalPlaces);

        /// <summary>
        /// Resolvers produced by SetupContextResolution. Calls made through them pass through the
        /// context checkers given to the constructor instead of going straight to this instance.
        /// </summary>
        private readonly IBidAskControlViewModelUI uiResolver;
        private readonly IBidAskControlViewModelBg backgroundResolver;

        private readonly IDisposable contextResolverHandle;

        private ILinkDataService dataService;
        private readonly ExtendedSettingsApplier<BidAskControlSettings> settingsApplier;
        /// <summary>
        /// Lot scaling state: lotSize and sharePriceDecimalPlaces come from the latest level 1
        /// quote, and isLotPrices comes from settings.
        /// </summary>
        private bool isLotPrices;
        private double lotSize;
        private int sharePriceDecimalPlaces;

        protected BidAskControlViewModel(
            IContextCheckingInterceptor uiContextChecker,
            IContextCheckingInterceptor backgroundContextChecker,
            IDispatcherProvider uiDispatcher
            )
        {
            this.contextResolverHandle = ContextResolutionUtil.SetupContextResolution(
                uiDispatcher, this, uiContextChecker, backgroundContextChecker, out this.uiResolver, out this.backgroundResolver);

            this.settingsApplier = new ExtendedSettingsApplier<BidAskControlSettings>(
                ApplyNewSettings, OnSettingsPropertyChanged, null);
        }

        public static BidAskControlViewModel Create(IDispatcherProvider uiDispatcher)
        {
            return ContextCheckingProxyCreator.Instance.Create<
                BidAskControlViewModel, IBidAskControlViewModelUI, IBidAskControlViewModelBg>(uiDispatcher);
        }

        private void Reset()
        {
            // Clearing IsInitialized marks the control as waiting for the next level 1 quote,
            // which sets it back to true.
            this.IsInitialized = false;
            this.Model.Reset();
        }

        public virtual bool IsInitialized { get; protected set; }

        public virtual BidAskControlModel Model { get; protected set; }

        public double BidPrice
        {
            get
            {
                // Lot mode multiplies by lotSize, so a bid of 12.34 with lot size 100 shows 1234.
                // A NaN model price stays NaN.
                return this.isLotPrices ? this.Model.Bid * this.lotSize : this.Model.Bid;
            }
        }

        public double AskPrice
        {
            get
            {
                return this.isLotPrices ? this.Model.Ask * this.lotSize : this.Model.Ask;
            }
        }

        public virtual bool IsLotPrices
        {
            get
            {
                return this.isLotPrices;
            }
            protected set
            {
                this.isLotPrices = value;

                // Both prices and the decimal count depend on the mode, so all three are
                // re-announced.
                this.uiResolver.UpdateBidAsk();
                this.RaisePropertyChanged(priceDecimalPlacesPropertyName);
            }
        }

        public int PriceDecimalPlaces
        {
            get
            {
                // Each power of ten in the lot size removes one decimal. With 4 decimals and lot
                // size 100 this gives 4 - 2 = 2. With 2 decimals and lot size 1000 it gives -1,
                // clamped to 0. Lot size 50 truncates Log10 of 1.7 to 1.
                return this.isLotPrices
                    ? Math.Max(0, this.sharePriceDecimalPlaces - (int)Math.Log10(this.lotSize))
                    : this.sharePriceDecimalPlaces;
            }
        }

        public void Attach(BidAskControlModel model, ILinkDataService dataService)
        {
            if (this.dataService != null)
            {
                throw new InvalidOperationException("Attach can be called only once.");
            }

            this.dataService = dataService;
            this.Model = model;
            this.Model.PropertyChanged += OnModelPropertyChanged;
            // The model is set and hooked before subscribing, so incoming quotes find a model to
            // update.
            this.Subscribe();
        }

        public void Detach()
        {
            this.settingsApplier.Dispose();
            this.Unsubscribe();
            this.contextResolverHandle.Dispose();
        }

        public void ApplySettings(IBidAskControlSettingsFrontend controlSettings)
        {
            this.settingsApplier.ApplySettings(controlSettings);
        }

        private void Subscribe()
        {
            this.dataService.LinkChanged += OnDataServiceLinkChanged;
            // Unsubscribe passes the same resolver method on the readonly backgroundResolver, so
            // the two delegates compare equal and the handler is removed.
            this.dataService.SubscribeBidAskQuote(backgroundResolver.OnDataServiceBidAskQuote);
            this.dataService.SubscribeLevel1Quote(OnDataServiceLevel1Quote);
        }

        private void Unsubscribe()
        {
            this.dataService.LinkChanged -= OnDataServiceLinkChanged;
            this.dataService.UnsubscribeBidAskQuote(backgroundResolver.OnDataServiceBidAskQuote);
            this.dataService.UnsubscribeLevel1Quote(OnDataServiceLevel1Quote);
        }

        private void OnDataServiceLinkChanged(object sender, LinkChangedEventArgs args)
        {
            // Only a ticker change resets; other link changes keep the current prices.
            if (args.TickerChanged)
            {
                this.Reset();
            }
        }

        private void OnDataServiceLevel1Quote(object sender, Level1QuoteEventArgs args)
        {
            UpdateLevel1Quote(args.Level1Quote);
        }

        private void UpdateLevel1Quote(Level1Quote l1Quote)
        {
            this.sharePriceDecimalPlaces = l1Quote.GetDecimals();
            this.lotSize = l1Quote.LotSize;
            // A new lot size changes the scaled prices, so they are refreshed only in lot mode;
            // the decimal count is re-announced either way.
            if (this.isLotPrices)
            {
                this.uiResolver.UpdateBidAsk();
            }

            this.RaisePropertyChanged(priceDecimalPlacesPropertyName);

            BidAskQuote quote = l1Quote.Quote;
            // A missing quote or a non-positive side leaves the model untouched, but the control
            // still counts as initialized.
            if (quote != null && quote.Bid.Price > 0 && quote.Ask.Price > 0)
            {
                this.Model.UpdateBidAskQuote(l1Quote.Quote);
            }

            this.IsInitialized = true;
        }
        void IBidAskControlViewModelBg.OnDataServiceBidAskQuote(object sender, BidAskQuoteEventArgs args)
        {
            this.Model.UpdateBidAskQuote(args.Quote);
        }

        private void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the model's Bid and Ask are mapped; category and change properties raise no
            // notification from here.
            if (e.PropertyName == modelBidPropertyName)
            {
                this.uiResolver.UpdateBid();
            }
            else if (e.PropertyName == modelAskPropertyName)
            {
                this.uiResolver.UpdateAsk();
            }
        }
        public void ApplyNewSettings(
           IBidAskControlSettingsFrontend oldSettings,
           IBidAskControlSettingsFrontend newSettings)
        {
            this.IsLotPrices = newSettings.ShowLotPrices;
        }

        public void OnSettingsPropertyChanged(IBidAskControlSettingsFrontend settings, string propertyName)
        {
            // Reacts only to ShowLotPrices; other setting changes are ignored.
            if (propertyName == Property.NameOf(() => settings.ShowLotPrices))
            {
                this.IsLotPrices = settings.ShowLotPrices;
            }
        }

        void IBidAskControlViewModelUI.UpdateBid()
        {
            this.RaisePropertyChanged(bidPricePropertyName);
        }

        void IBidAskControlViewModelUI.UpdateAsk()
        {
            this.RaisePropertyChanged(askPricePropertyName);
        }

        void IBidAskControlViewModelUI.UpdateBidAsk()
        {
            this.RaisePropertyChanged(bidPricePropertyName);
            this.RaisePropertyChanged(askPricePropertyName);
        }
    }
}
