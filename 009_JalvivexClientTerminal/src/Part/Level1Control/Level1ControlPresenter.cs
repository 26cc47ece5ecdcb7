/*
 * Drives the Level 1 row: it builds a Level1Row model, attaches it and itself to the view, and
 * feeds the model from four data-service subscriptions (Level 1 quote, market print, imbalance,
 * bid/ask quote) plus link changes. Display settings reach a SizesPricesFormatter shared with the
 * model, either all at once through ApplySettings or one property at a time through
 * OnSettingsPropertyChanged, both routed by the deferred settings applier. Subscriptions start in
 * the constructor and end in HandleViewDestroyed, which also disposes the applier and detaches the
 * view.
 */
#region

using Jalvivex.ClientApi.Auth;
using Jalvivex.ClientApi.Data.Events;
using Jalvivex.ClientApi.Exec;
using Jalvivex.ClientTerminal.Framework.Formatting;
using Jalvivex.ClientTerminal.Framework.Linkage.Data;
using Jalvivex.ClientTerminal.Framework.Manager;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Settings.Applier;
using Jalvivex.ClientTerminal.Part.CommonRowControl;
using Jalvivex.ClientTerminal.Part.CommonRowControl.Model;
using Jalvivex.ClientTerminal.Part.InfoPanelControl;
using Jalvivex.Common.Data.Generic;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Utils;

#endregion

namespace Jalvivex.ClientTerminal.Part.Level1Control
{
    public class Level1ControlPresenter : ICommonRowControlObserver, IDisposablePresenter, ISettingsAware<ILevel1ControlSettingsFrontend>
    {
        private readonly Level1Row model;
        private readonly ILevel1ControlView view;
        private readonly ILinkDataService dataService;

        /// <summary>
        /// Created here and handed to Level1Row.Create, so the model uses this same instance;
        /// settings changes only set its properties and never replace it.
        /// </summary>
        private readonly SizesPricesFormatter formatter = new SizesPricesFormatter(false);

        private readonly ExtendedDeferredSettingsApplier<ILevel1ControlSettingsFrontend> settingsApplier;

        public Level1ControlPresenter(ILevel1ControlView view,
            ILinkDataService dataService,
            IActivator activator,
            ITickerInfoProvider tickerInfoProvider,
            IEasyToBorrowService easyToBorrowService,
            ICurrentUserService currentUserService,
            ITradingModeIdentity tradingModeIdentity)
        {
            model = Level1Row.Create(formatter, tickerInfoProvider, easyToBorrowService, currentUserService, tradingModeIdentity);

            this.view = view;
            this.dataService = dataService;

            view.Attach(this, model, activator);

            // The first callback applies a whole settings object, the second reacts to one changed
            // property; the third argument is passed as null.
            settingsApplier = new ExtendedDeferredSettingsApplier<ILevel1ControlSettingsFrontend>(ApplySettings, OnSettingsPropertyChanged, null);

            Subscribe();
        }

        public void HandleLoaded()
        {
            // Forwarding starts here, once the view reports it has loaded, rather than in the
            // constructor.
            settingsApplier.StartForwarding();
        }

        public void HandleViewDestroyed()
        {
            // Unsubscribing first stops data callbacks from reaching the model while the applier
            // is disposed and the view detached.
            Unsubscribe();

            settingsApplier.Dispose();

            view.Detach();
        }

        public Level1Row Model => model;

        private void OnDataServiceLinkChanged(object sender, LinkChangedEventArgs args)
        {
            // Reset runs before SetNewTicker so nothing from the previous ticker remains in the
            // row once the new ticker is set.
            model.Reset();
            model.SetNewTicker(args.NewLinkInfo.Ticker);
        }

        private void Subscribe()
        {
            dataService.LinkChanged += OnDataServiceLinkChanged;

            dataService.SubscribeLevel1Quote(OnDataServiceLevel1Quote);
            dataService.SubscribeMarketPrint(OnDataServiceMarketPrint);
            dataService.SubscribeImbalances(OnDataServiceImbalanceUpdate);
            dataService.SubscribeBidAskQuote(OnDataServiceBidAskQuote);
        }

        /// <summary>
        /// Removes exactly the handlers Subscribe added, by the same method groups, so the two
        /// lists must be kept in step when a feed is added.
        /// </summary>
        private void Unsubscribe()
        {
            dataService.LinkChanged -= OnDataServiceLinkChanged;

            dataService.UnsubscribeLevel1Quote(OnDataServiceLevel1Quote);
            dataService.UnsubscribeMarketPrint(OnDataServiceMarketPrint);
            dataService.UnsubscribeImbalances(OnDataServiceImbalanceUpdate);
            dataService.UnsubscribeBidAskQuote(OnDataServiceBidAskQuote);
        }

        private void OnDataServiceLevel1Quote(object sender, Level1QuoteEventArgs args)
        {
            model.UpdateLevel1Quote(args.Level1Quote);
        }

        private void OnDataServiceMarketPrint(object sender, MarketPrintEventArgs marketPrint)
        {
            model.UpdateLastPrint(marketPrint.Print);
        }

        public void OnDataServiceImbalanceUpdate(object sender, ImbalanceUpdateEventArgs args)
        {
            model.UpdateImbalanceUpdate(args.ImbalanceUpdate);
        }

        private void OnDataServiceBidAskQuote(object sender, BidAskQuoteEventArgs args)
        {
            model.UpdateBidAskQuote(args.Quote);
        }

        /// <summary>
        /// oldSettings is not used: every formatter property is reapplied from newSettings after
        /// the view receives the settings.
        /// </summary>
        private void ApplySettings(ILevel1ControlSettingsFrontend oldSettings, ILevel1ControlSettingsFrontend newSettings)
        {
            view.ApplySettings(newSettings);

            OnSizeUnitsSettingChanged(newSettings);
            OnShowFractionalLotsSettingChanged(newSettings);
            OnShowLotPriceSettingChanged(newSettings);
        }

        private void OnSettingsPropertyChanged(ILevel1ControlSettingsFrontend settings, string propertyName)
        {
            // Names are compared with names taken from property expressions, so a rename stays in
            // step; a name matching none of the three, such as GridSettings, is ignored.
            if (propertyName == Property.NameOf(() => settings.SizeUnits))
                OnSizeUnitsSettingChanged(settings);
            else if (propertyName == Property.NameOf(() => settings.ShowFractionalLots))
                OnShowFractionalLotsSettingChanged(settings);
            else if (propertyName == Property.NameOf(() => settings.ShowLotPrice))
                OnShowLotPriceSettingChanged(settings);
        }

        private void OnSizeUnitsSettingChanged(ILevel1ControlSettingsFrontend settings)
        {
            formatter.SizeUnits = settings.SizeUnits;
        }

        private void OnShowFractionalLotsSettingChanged(ILevel1ControlSettingsFrontend settings)
        {
            formatter.ShowFractionalLots = settings.ShowFractionalLots;
        }

        private void OnShowLotPriceSettingChanged(ILevel1ControlSettingsFrontend settings)
        {
            formatter.ShowLotPrice = settings.ShowLotPrice;
        }

        ISettingsApplier ISettingsAware.SettingsApplier => settingsApplier;

        public ISettingsApplier<ILevel1ControlSettingsFrontend> SettingsApplier => settingsApplier;
    }
}
