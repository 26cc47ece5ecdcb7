/*
 * Exposes one market segment's trader state to the UI as bindable properties: market, currency,
 * position, P&L figures, fees, buying power and risk status. Every getter reads live from the
 * trader state or the buying-power provider. The event handlers therefore only raise
 * PropertyChanged for the names whose values may have moved, and bindings re-read them. Instances
 * come from Create, which builds proxies through the context-checking creator. The constructor
 * binds background-thread events through the background resolver, and Dispose detaches every
 * handler and releases the provider and the resolution handle.
 */
using System;
using Jalvivex.ClientApi.Exec;
using Jalvivex.ClientApi.Exec.Events;
using Jalvivex.ClientApi.Exec.State;
using Jalvivex.ClientApi.Users;
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Jalvivex.ClientTerminal.Framework.Threading;
using Jalvivex.ClientTerminal.Framework.Threading.Resolution;
using Jalvivex.Common.Domain;
using Jalvivex.Common.MarketDateTime;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Transport.Tcp.Messages.UsersInventory;
using Jalvivex.Config.Enums;
using Jalvivex.Risks;
using Jalvivex.Risks.TraderState;
using Castle.Core;

namespace Jalvivex.ClientTerminal.Part.MainControl
{
   /// <summary>
   /// RaisePropertyChanged is inherited from AutoNotifyBaseClass. The type serves two surfaces: a
   /// UI interface of read-only properties and a background interface of event handlers, each
   /// reached through its own resolver.
   /// </summary>
   [Interceptor(typeof(AutoNotifyPropertyChangedInterceptor))]
   public class MarketTraderStateModel :
      AutoNotifyBaseClass,
      IMarketTraderStateModelUI,
      IMarketTraderStateModelBg,
      IDisposable
   {
      /// <summary>
      /// The constructor is protected, so this factory is the entry point. The constructor's two
      /// context checkers are not passed here; only the dispatcher, the trader state and the
      /// parameters provider go to the proxy creator.
      /// </summary>
      public static MarketTraderStateModel Create(IDispatcherProvider uiDispatcher,
                                                  ISegmentTraderState segmentTraderState,
                                                  ICurrentUserParametersProvider<ImmutableTradingParameters>
                                                     traderParametersProvider)
      {
         return ContextCheckingProxyCreator.Instance
                                           .Create<MarketTraderStateModel, IMarketTraderStateModelUI,
                                               IMarketTraderStateModelBg>(
                                                       uiDispatcher,
                                                       segmentTraderState,
                                                       traderParametersProvider);
      }
      
      private readonly IClientTraderState segmentTraderState;

      private readonly ICurrentUserParametersProvider<ImmutableTradingParameters> traderParametersProvider;

      private readonly UserSegmentBuyingPowerProvider buyingPowerProvider;

      protected MarketTraderStateModel(IContextCheckingInterceptor uiContextChecker,
                                       IContextCheckingInterceptor backgroundContextChecker,
                                       IDispatcherProvider uiDispatcher,
                                       IClientTraderState segmentTraderState,
                                       ICurrentUserParametersProvider<ImmutableTradingParameters> traderParametersProvider)
      {
         // This setup must run first, because backgroundResolver is an out value that the
         // subscriptions below bind to; the returned handle is disposed last in Dispose.
         contextResolverHandle = ContextResolutionUtil
            .SetupUICooperativeContextResolution<MarketTraderStateModel, IMarketTraderStateModelUI, IMarketTraderStateModelBg>
                (uiDispatcher, this, uiContextChecker, backgroundContextChecker, out uiResolver, out backgroundResolver);

         this.segmentTraderState = segmentTraderState;
         this.traderParametersProvider = traderParametersProvider;

         // Parameter changes for every market arrive here; OnTraderParametersChanged drops those
         // whose market differs from this segment's market.
         traderParametersProvider.ParametersChanged += OnTraderParametersChanged;
         segmentTraderState.PositionChanged += OnMarketTraderStatePositionChanged;
         segmentTraderState.RiskStatusChanged += OnMarketTraderStateRiskStatusChanged;

         // These segmentTraderState events are subscribed on a background thread
         segmentTraderState.PositionUpdated += backgroundResolver.OnPositionUnrealizedChanged;
         segmentTraderState.ResetOccurred += backgroundResolver.OnStsResetOccurred;

         // This model creates and owns the provider, so Dispose detaches both of its events before
         // disposing it.
         buyingPowerProvider = new UserSegmentBuyingPowerProvider(segmentTraderState, traderParametersProvider);
         buyingPowerProvider.OnBpChanged += backgroundResolver.OnBuyingPowerProviderBpChanged;
         buyingPowerProvider.OnBpSettingsChanged += backgroundResolver.OnBuyingPowerProviderBpSettingsChanged;
      }

      public void Dispose()
      {
         // Removes exactly the handlers added in the constructor, through the same resolver
         // references, then disposes the provider and finally the resolution handle.
         traderParametersProvider.ParametersChanged -= OnTraderParametersChanged;
         segmentTraderState.PositionChanged -= OnMarketTraderStatePositionChanged;
         segmentTraderState.RiskStatusChanged -= OnMarketTraderStateRiskStatusChanged;
         segmentTraderState.PositionUpdated -= backgroundResolver.OnPositionUnrealizedChanged;
         segmentTraderState.ResetOccurred -= backgroundResolver.OnStsResetOccurred;
         buyingPowerProvider.OnBpChanged -= backgroundResolver.OnBuyingPowerProviderBpChanged;
         buyingPowerProvider.OnBpSettingsChanged -= backgroundResolver.OnBuyingPowerProviderBpSettingsChanged;

         buyingPowerProvider.Dispose();

         contextResolverHandle.Dispose();
      }

      void IMarketTraderStateModelBg.OnExecutionServicePositionChanged(object sender, PositionChangedEventArgs e)
      {
         // Position events for other segments are ignored; only a matching SegmentId triggers the
         // full set of position notifications.
         if (e.Position.SegmentId != segmentTraderState.SegmentId)
            return;
         NotifyPositionPropertiesChanged();
      }

      void IMarketTraderStateModelBg.OnStsResetOccurred(object sender, EventArgs e)
      {
         NotifyPositionPropertiesChanged();
      }


      void IMarketTraderStateModelBg.OnBuyingPowerProviderBpChanged(object sender, EventArgs e)
      {
         // A buying-power change affects both the used and the remaining figures, while a settings
         // change affects only BpLeft.
         RaisePropertyChanged("BpUsed");
         RaisePropertyChanged("BpLeft");
      }

      void IMarketTraderStateModelBg.OnBuyingPowerProviderBpSettingsChanged(object sender, EventArgs e)
      {
         RaisePropertyChanged("BpLeft");
      }

      void IMarketTraderStateModelBg.OnPositionUnrealizedChanged(object sender, PositionUnrealizedUpdatedEventArgs e)
      {
         // An unrealized update moves gross and net P&L too, but not quantities, realized P&L or
         // fees, so only these three names are raised.
         RaisePropertyChanged("GrossPnl");
         RaisePropertyChanged("Unrealized");
         RaisePropertyChanged("NetPnL");
      }

      private void OnTraderParametersChanged(object sender, ParametersChangedEventArgs<ImmutableTradingParameters> e)
      {
         // Fees and net P&L depend on the trading parameters, so only parameter changes for this
         // segment's market raise them.
         if (e.Key.Market != segmentTraderState.Market)
            return;

         RaisePropertyChanged("Fees");
         RaisePropertyChanged("NetPnL");
      }

      private void OnMarketTraderStatePositionChanged(IReadonlyPosition position)
      {
         NotifyPositionPropertiesChanged();
      }

      private void OnMarketTraderStateRiskStatusChanged(IReadonlyTraderState traderState)
      {
         NotifyAccountStatusPropertyChanged();
      }

      private void NotifyAccountStatusPropertyChanged()
      {
         RaisePropertyChanged("AccountStatus");
      }

      private void NotifyPositionPropertiesChanged()
      {
         // Raises every position-derived name together, because a position change or a reset can
         // move any of them; AccountStatus, BpUsed and BpLeft are left to their own events.
         RaisePropertyChanged("PositionQuantity");
         RaisePropertyChanged("GrossPnl");
         RaisePropertyChanged("Unrealized");
         RaisePropertyChanged("Realized");
         RaisePropertyChanged("TotalQuantity");
         RaisePropertyChanged("Fees");
         RaisePropertyChanged("NetPnL");
      }
      
      #region IMarketTraderStateModelUI Members

      public string MarketName
      {
         get
         {
            return Market.ToString();
         }
      }

      public MajorMarkets Market
      {
         get
         {
            return segmentTraderState.Market;
         }
      }

      public double MarketTimeZoneOffset
      {
         get
         {
            // The offset is computed on each read, so it follows the market's current UTC offset
            // rather than a value fixed at construction.
            return MarketTimeZones.GetMarketTimeCurrentUtcOffset(Market);
         }
      }

      public Currencies Currency
      {
         get
         {
            return segmentTraderState.Currency;
         }
      }

      public string PositionQuantity
      {
         get
         {
            long posQty = segmentTraderState.Overalls.PositionsQty;
            // Shows Flat only when the net quantity is 0 and no open positions are counted; with a
            // net of 0 but two open positions, the text is "0".
            if (posQty == 0 && segmentTraderState.GetOpenPositionsCount(false) == 0)
               return "Flat";
            return posQty.ToString();
         }
      }

      public double GrossPnl
      {
         get
         {
            return segmentTraderState.Overalls.GrossDayPnL;
         }
      }

      public double Fees
      {
         get
         {
            return segmentTraderState.Overalls.Fees;
         }
      }

      public double NetPnL
      {
         get
         {
            return segmentTraderState.Overalls.NetDayPnL;
         }
      }

      public double Unrealized
      {
         get
         {
            return segmentTraderState.Overalls.Unrealized;
         }
      }

      public double Realized
      {
         get
         {
            return segmentTraderState.Overalls.Realized;
         }
      }

      public double BpUsed
      {
         get
         {
            return buyingPowerProvider.GetUsedBuyingPower();
         }
      }

      public double BpLeft
      {
         get
         {
            return buyingPowerProvider.GetLeftBuyingPower();
         }
      }

      public long TotalQuantity
      {
         get
         {
            return segmentTraderState.Overalls.TotalQty;
         }
      }

      public TraderRiskStatus AccountStatus
      {
         get
         {
            return segmentTraderState.RiskStatus;
         }
      }
      
      #endregion

      /// <summary>
      /// These are set as out values by the context resolution setup; backgroundResolver is the
      /// target of every background-thread subscription made in the constructor.
      /// </summary>
      private readonly IMarketTraderStateModelUI uiResolver;
      private readonly IMarketTraderStateModelBg backgroundResolver;
      private readonly IDisposable contextResolverHandle;
   }
}
