/*
 * Splits the watch list's view model into two contracts. The main one exposes the settings, the
 * observable row collection, the selected row and the row-editing commands, and gets its services
 * through Attach. The second receives incoming market data and filter responses, with each of its
 * methods marked IsAsync.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Threading;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Transport.Tcp.Messages.Filters;
using Jalvivex.Common.Utils.Extensions;
using Microsoft.Win32;
using Jalvivex.ClientTerminal.Properties;
using System.Windows.Documents;
using System.Windows;
using Jalvivex.ClientTerminal.Part.CommonRowControl.Model;
using Jalvivex.Common.Utils;
using Jalvivex.ClientApi;
using Jalvivex.ClientApi.Auth;
using Jalvivex.ClientApi.Data;
using Jalvivex.ClientApi.Exec;
using Jalvivex.ClientApi.Filter;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Settings.Collection;
using Jalvivex.ClientTerminal.Part;
using Jalvivex.ClientTerminal.Framework.Settings.Library;
using Jalvivex.ClientTerminal.Framework.Threading.Resolution;
using Jalvivex.ClientTerminal.Part.UserListControl;
using Jalvivex.ClientTerminal.Part.WatchListControl;
using Color = System.Windows.Media.Color;
using Jalvivex.ClientTerminal.Framework.Threading.Dispatcher;

namespace Jalvivex.ClientTerminal.Part.WatchListControl
{
    public interface IWatchListControlViewModel : ISettingsAware<IWatchListSettingsFrontend>, ISettingsAware, INotifyPropertyChanged
    {
        IWatchListSettingsFrontend Settings { get; }
        /// <summary>
        /// Rows shown in the grid; ObservableCollection raises collection-change notifications when
        /// rows are added, removed, replaced or moved, so bound views follow without extra calls.
        /// </summary>
        ObservableCollection<Level1Row> WatchListRows { get; }
        Level1Row SelectedRow { get; set; }
        void SetTickerSelection(string symbol);
        void AddTicker(string newTicker);
        void PasteTickers();
        /// <summary>
        /// Supplies every service the view model depends on in one call: data, symbols, filters,
        /// easy-to-borrow, current user and trading mode identity.
        /// </summary>
        void Attach(IDataService dataService, ISymbolsService symbolsService, IFilterService filterService,
            IEasyToBorrowService easyToBorrowService, ICurrentUserService currentUserService, ITradingModeIdentity tradingModeIdentity);
        void DeleteRows(List<Level1Row> row);
        string GetSelectedSymbol();
        void Dispose();
        /// <summary>
        /// Raised when a subscription's error state changes; the details travel in
        /// SubscriptionErrorEventArgs.
        /// </summary>
        event EventHandler<SubscriptionErrorEventArgs> SubscriptionErrorStateChanged;
    }

    /// <summary>
    /// Entry points for incoming updates: NYSE imbalance, level 1 quotes, bid/ask quotes, market
    /// prints and filter responses.
    /// </summary>
    public interface IWatchListControlViewModelBg
    {
        [IsAsync]
        void OnImbalanceUpdated(NYSEImbalanceUpdate update);
        [IsAsync]
        void OnLevel1QuoteRecieved(Level1Quote level1Quote);
        [IsAsync]
        void OnBidAskQuoteRecieved(BidAskQuote bidAskQuote);
        [IsAsync]
        void OnMarketPrintRecieved(MarketPrint marketPrint);
        [IsAsync]
        void OnFilterResponseRecieved(FilterResponse update);
    }
}
