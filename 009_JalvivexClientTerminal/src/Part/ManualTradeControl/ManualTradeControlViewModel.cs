/*
 * Backs a manual-trade form. The fields are filled by the user or by SetPrefilledProperties from
 * an existing position: symbol, account, side, price, quantity, segment and destination.
 * HandleManualTrade checks them in a fixed order, writes the first failure into ResultDescription,
 * and otherwise sends a ManualTradeRequestDomain through IManualTradeService. The task
 * continuation routes the response through uiResolver to OnManualTradeResponse, which turns it
 * into ResultDescription. When Symbol or Account changes, the setter calls TryTearDown with the
 * old values before storing and TryWarmUp with the new ones after, keeping the warm-up service's
 * level-one subscription aligned with the form. Instances come from Create as context-checking
 * proxies, and Dispose releases the context-resolution handle.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Castle.Core;
using Jalvivex.ClientApi.Auth;
using Jalvivex.ClientApi.Data;
using Jalvivex.ClientApi.Exec;
using Jalvivex.ClientApi.Users;
using Jalvivex.ClientTerminal.Framework;
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Jalvivex.ClientTerminal.Framework.Threading;
using Jalvivex.ClientTerminal.Framework.Threading.Resolution;
using Jalvivex.ClientTerminal.Framework.Wpf.Commands;
using Jalvivex.ClientTerminal.Part.PositionsControl;
using Jalvivex.Common.Domain;
using Jalvivex.Common.Transport.Tcp.Messages;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Utils;
using Jalvivex.Config.Enums;
using Jalvivex.Risks;
using Jalvivex.Risks.BuyingPower;
using Jalvivex.Risks.TraderState;
using Strings = Jalvivex.ClientTerminal.Framework.Strings;

namespace Jalvivex.ClientTerminal.Part.ManualTradeControl
{
    [Interceptor(typeof(AutoNotifyPropertyChangedInterceptor))]
    public abstract class ManualTradeControlViewModel : AutoNotifyBaseClass, IManualTradeControlViewModelUI, IManualTradeControlViewModelBg, IDisposable
    {
        private static readonly NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        #region Service Stuff

        /// <summary>
        /// Both resolvers are filled by SetupContextResolution in the constructor. The send
        /// continuation calls back through uiResolver, not through this.
        /// </summary>
        readonly IManualTradeControlViewModelUI uiResolver;
        readonly IManualTradeControlViewModelBg backgroundResolver;
        readonly IDisposable contextResolverHandle;

        public static ManualTradeControlViewModel Create(IDispatcherProvider uiDispatcher)
        {
            return ContextCheckingProxyCreatorWithDependencyResolution.Instance
                .Create<ManualTradeControlViewModel, IManualTradeControlViewModelUI, IManualTradeControlViewModelBg>(
                    uiDispatcher);
        }

        #endregion


        private readonly IManualTradeService manualTradeService;

        private readonly IUserService userService;

        private readonly IGenericTraderStateProvider<ClientApi.Exec.State.IClientTraderState>
            segmentTraderStateProvider;

        private readonly ITradingModeIdentity tradingModeIdentity;

        private readonly ILevel1Provider level1Provider;

        private readonly ICommand manualTradeCommand;

        public ManualTradeControlViewModel(
            IDispatcherProvider uiDispatcher,
            IManualTradeService manualTradeService,
            IUserService userService,
            IGenericTraderStateProvider<ClientApi.Exec.State.IClientTraderState> segmentTraderStateProvider,
            ITradingModeIdentity tradingModeIdentity,
            ILevel1Provider level1Provider,
            ExecutionWarmUpService warmUpService)
        {
            contextResolverHandle =
                ContextResolutionUtil.SetupContextResolution(uiDispatcher, this, out uiResolver, out backgroundResolver);

            this.manualTradeService = manualTradeService;
            this.userService = userService;
            this.segmentTraderStateProvider = segmentTraderStateProvider;
            this.tradingModeIdentity = tradingModeIdentity;
            this.level1Provider = level1Provider;
            this.warmUpService = warmUpService;
            // The command ignores its parameter and simply runs HandleManualTrade.
            manualTradeCommand = new SimpleDelegateCommand(OnManualTrade);

            // Written to the field so the label starts as shares before any Symbol is assigned.
            qtyDescription = Strings.T("Qty (Shares)");
        }

        public ICommand ManualTradeCommand
        {
            get
            {
                return manualTradeCommand;
            }
        }

        private void OnManualTrade(ICommand sender, object commandparameter)
        {
            HandleManualTrade();
        }

        public virtual ObservableCollection<string> Accounts
        {
            get
            {
                // Rebuilt on every read, so edits to the returned collection are not kept. Logins
                // are sorted by length, then in descending order. For example, "ab", "b", "a"
                // becomes "b", "a", "ab".
                return new ObservableCollection<string>(userService.Users.Select(s => s.Login).OrderBy(s => s.Length)
                    .ThenByDescending(s => s));
            }
        }

        public virtual IEnumerable<Side> Sides
        {
            get
            {
                // A new list of every Side enum value on each read.
                return new List<Side>((Side[])Enum.GetValues(typeof(Side)));
            }
        }

        public virtual double Price
        {
            get; set; 
        }

        public virtual double Qty
        {
            get; set;
        }

        private string _account;

        public virtual string Account
        {
            get
            {
                return _account;
            }
            set
            {
                // The comparison happens before the store so that TryTearDown still sees the old
                // account and TryWarmUp then sees the new one. Assigning the same value only
                // stores it.
                var accountChanged = _account != value;

                if (accountChanged)
                {
                    TryTearDown();
                }

                _account = value;

                if (accountChanged)
                {
                    TryWarmUp();
                }
            }
        }

        public virtual string Destination
        {
            get; set;
        }

        public virtual Side Side
        {
            get; set;
        }

        public virtual string SegmentId
        {
            get; set;
        }

        private ExecutionWarmUpService warmUpService;

        private string symbol;

        public virtual string Symbol
        {
            get
            {
                return symbol;
            }
            set
            {
                // Uses the coin label for the two USDT markets checked here and the shares label
                // otherwise. It is recomputed on every assignment, even when the symbol is
                // unchanged.
                QtyDescription = value.GetMarket() == MajorMarkets.UTEXUSDT
                    || value.GetMarket() == MajorMarkets.USUSDT
                    ? Strings.T("Qty (Coin)")
                    : Strings.T("Qty (Shares)");

                // Same ordering as Account: tear down with the old symbol, store, then warm up
                // with the new one.
                var symbolChanged = symbol != value;

                if (symbolChanged)
                {
                    TryTearDown();
                }
                
                symbol = value;

                if (symbolChanged)
                {
                    TryWarmUp();
                }
            }
        }

        private string qtyDescription;

        public virtual string QtyDescription
        {
            get
            {
                return qtyDescription;
            }
            set
            {
                qtyDescription = value;
            }
        }

        public virtual string ResultDescription
        {
            get; set; 
        }

        /// <summary>
        /// Fills the form to trade against an existing position. A null key returns quietly. A
        /// missing trader state or position logs an error and leaves every field as it was.
        /// </summary>
        public void SetPrefilledProperties(PositionKey position)
        {
            if (position == null)
            {
                return;
            }

            var segmentTraderState = segmentTraderStateProvider.Find(position.CreateSegmentMarketAndLogin());

            if (segmentTraderState == null)
            {
                logger.Error("no sts found for {0}, {1}, {2}", position.TraderId, position.SegmentId, position.Ticker);
                return;
            }

            var pos = segmentTraderState.FindPosition(position.Ticker);

            if (pos == null)
            {
                logger.Error("no position found for {0}, {1}, {2}", position.TraderId, position.SegmentId, position.Ticker);

                return;
            }

            // For lot-convertible markets, price and quantity are shown per lot. For example,
            // AvgPrice 2.5, LotSize 100 and unsigned qty 300 give Price 250 and Qty 3. Without a
            // quote both become 0, and HandleManualTrade then stops at "Qty invalid".
            if (pos.Market.IsLotSizeConvertable())
            {
                Level1Quote quote;
                
                if (level1Provider.TryGetLevel1Quote(pos.Symbol, pos.Symbol.GetMarket(), out quote) && quote != null)
                {
                    Price = pos.AvgPrice * quote.LotSize;
                    Qty = pos.GetUnsignedQty() / quote.LotSize;
                }
                else
                {
                    Price = 0;
                    Qty = 0;
                }

                SetCommonManualParameters(pos);

                return;
            }

            // In this branch the common fields are set before Price and Qty, while the lot branch
            // above sets them after.
            SetCommonManualParameters(pos);
            Price = pos.AvgPrice;
            Qty = pos.GetUnsignedQty();
        }

        private void SetCommonManualParameters(IReadonlyPosition pos)
        {
            // Account is assigned before SegmentId and Symbol, so each setter's tear-down and
            // warm-up runs with whichever of the other values are already in place.
            Account = pos.TraderId;
            SegmentId = pos.SegmentId.ToString();
            Symbol = pos.Symbol;
            // Chooses the side that closes the position: Long gives Sell, and any other
            // PositionSide gives Buy.
            Side = pos.PositionSide == PositionSide.Long ? Side.Sell : Side.Buy;
        }

        /// <summary>
        /// Checks run in order and stop at the first failure, and nothing is sent unless all pass.
        /// Qty only rejects exactly zero, while Price must be above zero.
        /// </summary>
        public void HandleManualTrade()
        {
            if (string.IsNullOrEmpty(Symbol))
            {
                ResultDescription = Strings.T("Symbol undefined");
                return;
            }

            if (string.IsNullOrEmpty(Account))
            {
                ResultDescription = Strings.T("Account undefined");
                return;
            }

            if (Qty == 0)
            {
                ResultDescription = Strings.T("Qty invalid");
                return;
            }

            if (Price <= 0)
            {
                ResultDescription = Strings.T("Price invalid");
                return;
            }

            if (Symbol.GetMarket() == MajorMarkets.Unknown)
            {
                ResultDescription = Strings.T("Symbol invalid");
                return;
            }

            Guid segmentId;

            // An empty SegmentId falls back to the segment derived from the symbol's market and
            // the current trading mode. A non-empty value must parse as a Guid.
            if (string.IsNullOrEmpty(SegmentId))
            {
                segmentId = Symbol.GetMarket().ToTradingMarket(tradingModeIdentity.TradingMode).ToGuid();
            }
            else
            {
                if (!Guid.TryParse(SegmentId, out segmentId))
                {
                    ResultDescription = Strings.T("SegmentId invalid");
                    return;
                }
            }

            // With no Destination, the market's enum name is used as the destination.
            string destination = string.IsNullOrEmpty(Destination) ? Symbol.GetMarket().ToString() : Destination;

            // The account login is sent lowercased. The response is handed to
            // OnManualTradeResponse through uiResolver when the task completes.
            manualTradeService.SendManualTradeRequest(new ManualTradeRequestDomain(
                    Symbol,
                    segmentId,
                    Qty,
                    Price,
                    Side,
                    destination,
                    Account.ToLowerInvariant()))
                .ContinueWith(t => uiResolver.OnManualTradeResponse(t.Result));
        }

        /// <summary>
        /// Uses the same guards and segment resolution as TryWarmUp and HandleManualTrade. These
        /// must stay in step, or an unsubscribe would target a different segment than the one that
        /// was subscribed. Missing symbol or account, or an unparsable SegmentId, makes it return
        /// without calling the service.
        /// </summary>
        private void TryTearDown()
        {
            if (string.IsNullOrEmpty(Symbol))
            {
                return;
            }

            if (string.IsNullOrEmpty(Account))
            {
                return;
            }

            Guid segmentId;

            if (string.IsNullOrEmpty(SegmentId))
            {
                segmentId = Symbol.GetMarket().ToTradingMarket(tradingModeIdentity.TradingMode).ToGuid();
            }
            else
            {
                if (!Guid.TryParse(SegmentId, out segmentId))
                {
                    return;
                }
            }

            warmUpService.UnsubscribeLevel1FromServers(Account, segmentId, Symbol);
        }

        /// <summary>
        /// Called after the new Symbol or Account is stored, so it subscribes the current symbol,
        /// account and segment.
        /// </summary>
        private void TryWarmUp()
        {
            if (string.IsNullOrEmpty(Symbol))
            {
                return;
            }

            if (string.IsNullOrEmpty(Account))
            {
                return;
            }

            Guid segmentId;

            if (string.IsNullOrEmpty(SegmentId))
            {
                segmentId = Symbol.GetMarket().ToTradingMarket(tradingModeIdentity.TradingMode).ToGuid();
            }
            else
            {
                if (!Guid.TryParse(SegmentId, out segmentId))
                {
                    return;
                }
            }

            warmUpService.SubscribeLevel1FromServersIfNeeded(Account, segmentId, Symbol);
        }

        #region Implementation of IManualTradeControlViewModelUI

        /// <summary>
        /// A null response is reported as a timeout. Otherwise the server's description is
        /// localized, or the ResultType name is shown when that description is empty.
        /// </summary>
        void IManualTradeControlViewModelUI.OnManualTradeResponse(IResponseMessage result)
        {
            if (result == null)
            {
                ResultDescription =
                    Strings.T(
                        "Manual trade request failed due to timeout. Please check connection to the execution server");
                return;
            }

            ResultDescription = LocalizedString.IsNullOrEmpty(result.ResultDescription)
                ? result.ResultType.ToString()
                : Strings.ToLocalized(result.ResultDescription);
        }

        #endregion

        public virtual void Dispose()
        {
            contextResolverHandle.Dispose();
        }
    }
}
