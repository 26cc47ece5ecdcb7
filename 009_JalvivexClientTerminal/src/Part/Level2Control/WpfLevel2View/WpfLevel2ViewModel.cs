/*
 * Keeps a fixed set of bid and ask row view models for a Level 2 book in step with market data and
 * order updates. After Attach, data callbacks store the latest snapshot per feed and bump a dirty
 * counter. A Pulser calls OnRendering, which, when anything is dirty, routes UpdateRows through
 * backgroundResolver to feed the snapshots into Level2Model, render it and copy its rows onto the
 * view models. Settings changes drive the shared formatter and the row and header heights, and
 * Dispose reverses Attach.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Jalvivex.ClientApi.Data;
using Jalvivex.ClientApi.Data.Events;
using Jalvivex.ClientApi.Exec.Events;
using Jalvivex.ClientTerminal.Framework.Formatting;
using Jalvivex.ClientTerminal.Framework.Linkage.Data;
using Jalvivex.ClientTerminal.Framework.Linkage.Execution;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Threading.Resolution;
using Jalvivex.ClientTerminal.Framework.Threading;
using Jalvivex.ClientTerminal.Framework.Wpf.Services;
using Jalvivex.ClientTerminal.Part.Level2Control.WpfLevel2View;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.Common.Utils;
using Castle.Core;
using Jalvivex.ClientTerminal.Framework.AutoNotify;

namespace Jalvivex.ClientTerminal.Part.Level2Control.WpfLevel2View
{
    [Interceptor(typeof(AutoNotifyPropertyChangedInterceptor))]
    public class WpfLevel2ViewModel : SettingsAwareNotifyPropertyChangedViewModelBase<ILevel2ControlSettingsFrontend>, ILevel2ViewModel, IWpfLevel2ViewModelUI, IWpfLevel2ViewModelBg
    {
        /// <summary>
        /// Number of row view models built per side up front and reused; model rows past this count
        /// are not shown.
        /// </summary>
        private const int MaxVisibleRowsCount = 70;
        private const int MaxFps = 100;

        /// <summary>
        /// Routing proxies produced by SetupContextResolution; every call to the
        /// IWpfLevel2ViewModelBg members in this class goes through backgroundResolver rather than
        /// this.
        /// </summary>
        private readonly IWpfLevel2ViewModelUI uiResolver;
        private readonly IWpfLevel2ViewModelBg backgroundResolver;
        private readonly IDisposable contextResolverHandle;
        private readonly Pulser pulser;
        private readonly IList<WpfLevel2RowViewModel> bids;
        private readonly IList<WpfLevel2RowViewModel> asks;
        private readonly SizesPricesFormatter formatter = new SizesPricesFormatter(false);
        /// <summary>
        /// Latest unprocessed snapshot per feed: a newer snapshot for the same feed overwrites the
        /// older one, so a burst of updates becomes one model update per feed.
        /// </summary>
        private readonly ConcurrentDictionary<Exchange, L2QuoteSnapShot> snapshotsByFeed = new ConcurrentDictionary<Exchange, L2QuoteSnapShot>();

        private Level2Model model;
        private ILinkDataService dataService;
        private ILevel2Provider level2Provider;
        private ILinkableExecutionQueryService linkableExecutionQueryService;
        private Level1Quote l1Quote;
        private bool isVertical;
        /// <summary>
        /// Count of changes since the last render pass, touched only through Interlocked because
        /// the data and order callbacks and the pulser may run on different threads.
        /// </summary>
        private int isDirty;

        protected WpfLevel2ViewModel(
            IContextCheckingInterceptor uiContextChecker,
            IContextCheckingInterceptor backgroundContextChecker,
            IDispatcherProvider uiDispatcher)
        {
            // Both resolvers come back as out parameters, so they are set before the rows and
            // pulser are built; the returned handle is kept for Dispose.
            contextResolverHandle = ContextResolutionUtil.SetupContextResolution(uiDispatcher, this, uiContextChecker, backgroundContextChecker, out uiResolver, out backgroundResolver);
            bids = ProduceRowsCollection(MaxVisibleRowsCount);
            asks = ProduceRowsCollection(MaxVisibleRowsCount);
            pulser = new Pulser(OnRendering, 10, true);
        }

        /// <summary>
        /// The constructor is protected; this factory builds the instance through
        /// ContextCheckingProxyCreator with the UI and background interfaces.
        /// </summary>
        public static WpfLevel2ViewModel Create(IDispatcherProvider uiDispatcher)
        {
            return ContextCheckingProxyCreator.Instance.Create<WpfLevel2ViewModel, IWpfLevel2ViewModelUI, IWpfLevel2ViewModelBg>(uiDispatcher);
        }

        public IList<WpfLevel2RowViewModel> Bids => bids;

        public IList<WpfLevel2RowViewModel> Asks => asks;

        public virtual bool IsVertical
        {
            get { return isVertical; }
            set
            {
                isVertical = value;
                // RereadRowsInfo reads Settings.AllowedMMs, so no reread happens before settings
                // arrive; ApplySettings rereads then.
                if (Settings == null) return;
                backgroundResolver.RereadRowsFromModel();
            }
        }

        public Level1Quote L1Quote
        {
            get { return l1Quote; }
            set
            {
                l1Quote = value;
                // The formatter shared by every row is updated with each level 1 quote.
                formatter.UpdateBy(value);
            }
        }

        public double RowHeight { get; private set; }
        public double HeaderHeight { get; private set; }

        /// <summary>
        /// Must run before anything touches the model: it creates Level2Model, seeds it with the
        /// current link, subscribes to data and order events, and only then starts the pulser, so
        /// the first pass finds a model.
        /// </summary>
        public void Attach(
            ILinkDataService dataService,
            ILinkableExecutionQueryService linkableExecutionQueryService,
            ILevel2Provider level2Provider,
            Jalvivex.ClientApi.Auth.ITradingModeIdentity tradingModeIdentity)
        {
            this.dataService = dataService;
            this.level2Provider = level2Provider;
            this.linkableExecutionQueryService = linkableExecutionQueryService;

            model = new Level2Model(linkableExecutionQueryService, tradingModeIdentity);

            model.LinkInfo = dataService.LinkInfo;
            Subscribe();
            pulser.Start(true);
        }

        private void OnExecutionServiceOrderUpdated(object sender, OrderUpdatedEventArgs orderUpdatedEventArgs)
        {
            // Order events carry no book data; marking dirty makes the next pulse re-render the
            // model, which was built with the execution query service.
            Interlocked.Increment(ref isDirty);
        }

        public void Dispose()
        {
            // Unsubscribe comes first so no callback arrives during teardown, then the pulser
            // stops; rows are disposed through backgroundResolver before the resolution handle is
            // disposed.
            Unsubscribe();
            pulser.Stop();
            backgroundResolver.DisposeRows();
            contextResolverHandle.Dispose();
            base.Dispose();
        }

        /// <summary>
        /// Runs with the full new settings: copies the three formatter options, recomputes row and
        /// header heights and rereads all rows.
        /// </summary>
        protected override void ApplySettings(ILevel2ControlSettingsFrontend oldSettings, ILevel2ControlSettingsFrontend newSettings)
        {
            // The book is loaded after the window has set these, so their changes never reached it.
            formatter.SizeUnits = newSettings.SizeUnits;
            formatter.ShowFractionalLots = newSettings.ShowFractionalLots;
            formatter.ShowLotPrice = newSettings.ShowLotPrice;
            CalculateHeight(newSettings);
            backgroundResolver.RereadRowsFromModel();
        }

        protected override void OnSettingsPropertyChanged(ILevel2ControlSettingsFrontend settings, string propertyName)
        {
            // Only these four settings are handled, and unlike ApplySettings no reread is
            // requested; Font is matched by the literal name "Font".
            if (propertyName == Property.NameOf(() => settings.SizeUnits))
            {
                formatter.SizeUnits = settings.SizeUnits;
            }
            else if (propertyName == Property.NameOf(() => settings.ShowFractionalLots))
            {
                formatter.ShowFractionalLots = settings.ShowFractionalLots;
            }
            else if (propertyName == Property.NameOf(() => settings.ShowLotPrice))
            {
                formatter.ShowLotPrice = settings.ShowLotPrice;
            }
            else if (propertyName == "Font")
            {
                CalculateHeight(Settings);
            }
        }

        private IList<WpfLevel2RowViewModel> ProduceRowsCollection(int itemsCount)
        {
            var rows = new List<WpfLevel2RowViewModel>(itemsCount);
            for (int i = 0; i < itemsCount; i++)
            {
                // Every row is given the same formatter instance, so the formatter changes made by
                // this class reach all rows.
                WpfLevel2RowViewModel row = WpfLevel2RowViewModel.Create(formatter);
                rows.Add(row);
            }
            return rows;
        }

        void IWpfLevel2ViewModelBg.DisposeRows()
        {
            Dispose(bids);
            Dispose(asks);
        }

        private void Dispose(IEnumerable<WpfLevel2RowViewModel> list)
        {
            foreach (var viewModel in list)
            {
                viewModel.Hide();
                viewModel.Dispose();
            }
        }

        private void Subscribe()
        {
            dataService.LinkChanged += OnDataServiceLinkChanged;
            dataService.SubscribeLevel1Quote(OnDataServiceLevel1Quote);
            dataService.SubscribeLevel2Quotes(OnDataServiceL2QuoteSnapShot, OnDataServiceL2QuoteUpdate);
            linkableExecutionQueryService.OrderUpdated += OnExecutionServiceOrderUpdated;
            linkableExecutionQueryService.LinkChanged += OnLinkableExecutionQueryServiceLinkChanged;
        }

        private void OnLinkableExecutionQueryServiceLinkChanged(object sender, Framework.Linkage.LinkChangedEventArgs<string> e)
        {
            backgroundResolver.RereadRowsFromModel();
        }

        private void Unsubscribe()
        {
            // Removes exactly the handlers added in Subscribe, using the same delegates.
            linkableExecutionQueryService.OrderUpdated -= OnExecutionServiceOrderUpdated;
            linkableExecutionQueryService.LinkChanged -= OnLinkableExecutionQueryServiceLinkChanged;
            dataService.LinkChanged -= OnDataServiceLinkChanged;
            dataService.UnsubscribeLevel2Quotes(OnDataServiceL2QuoteSnapShot, OnDataServiceL2QuoteUpdate);
            dataService.UnsubscribeLevel1Quote(OnDataServiceLevel1Quote);
        }

        /// <summary>
        /// A new link changes the ticker, so pending snapshots and the model are cleared before any
        /// new data is rendered.
        /// </summary>
        private void OnDataServiceLinkChanged(object sender, LinkChangedEventArgs args)
        {
            model.LinkInfo = args.NewLinkInfo;
            formatter.Ticker = args.NewLinkInfo.Ticker;
            backgroundResolver.ClearRows();
        }

        private void OnDataServiceLevel1Quote(object sender, Level1QuoteEventArgs args)
        {
            model.SetLevel1Quote(args.Level1Quote);
            L1Quote = args.Level1Quote;
        }

        private void OnDataServiceL2QuoteSnapShot(object sender, L2QuoteSnapShotEventArgs args)
        {
            SetDirtySnapshot(args.Snapshot);
        }

        private void OnDataServiceL2QuoteUpdate(object sender, L2QuoteUpdateEventArgs args)
        {
            // The incremental update is not applied itself; the provider's full snapshot for that
            // symbol and feed replaces the stored one, and a null result is dropped in
            // SetDirtySnapshot.
            L2QuoteSnapShot snapshot = level2Provider.GetLevel2QuoteSnapshot(args.Update.Symbol, args.Update.Feed);
            SetDirtySnapshot(snapshot);
        }

        private void SetDirtySnapshot(L2QuoteSnapShot snapshot)
        {
            // Snapshots without a quote are ignored and do not mark the view dirty.
            if (snapshot == null || snapshot.Quote == null) return;
            snapshotsByFeed[snapshot.Feed] = snapshot;
            Interlocked.Increment(ref isDirty);
        }

        private void OnRendering()
        {
            // Exchange reads and resets the counter in one step, so five updates between pulses
            // produce one render; when nothing changed, only Resume is called.
            if (Interlocked.Exchange(ref isDirty, 0) == 0)
            {
                pulser.Resume();
                return;
            }
            backgroundResolver.UpdateRows();
        }

        void IWpfLevel2ViewModelBg.ClearRows()
        {
            snapshotsByFeed.Clear();
            model.Clear();
            backgroundResolver.RereadRowsFromModel();
        }

        void IWpfLevel2ViewModelBg.UpdateRows()
        {
            // ConcurrentDictionary allows removal while enumerating Keys; a snapshot stored after
            // its TryRemove stays for the next pass, and its own dirty increment triggers that
            // pass.
            foreach (Exchange feed in snapshotsByFeed.Keys)
            {
                L2QuoteSnapShot snapshot;
                if (snapshotsByFeed.TryRemove(feed, out snapshot))
                {
                    model.UpdateWithSnapshot(snapshot);
                }
            }
            // Rendering runs even with no snapshots, which is how order-only changes reach the
            // rows.
            model.RenderLevel2();
            backgroundResolver.RereadRowsFromModel();
        }

        private void CalculateHeight(ILevel2ControlSettingsFrontend settings)
        {
            var typeface = new System.Windows.Media.Typeface(
                settings.Font.WpfFontFamily,
                settings.Font.WpfFontStyle,
                settings.Font.WpfFontWeight,
                System.Windows.FontStretches.Normal
                );

            var formattedText = new System.Windows.Media.FormattedText(
                "8",
                System.Globalization.CultureInfo.InvariantCulture,
                System.Windows.FlowDirection.LeftToRight,
                typeface,
                settings.Font.SizeInPoints,
                BrushManager.GetSolidColorBrush(settings.FontColor));

            // extra is the text height beyond the font's capital height at this size; rows add it
            // twice, headers four times. Example: height 15, size 12, CapsHeight 0.75 gives extra
            // 15 - 9 = 6, RowHeight 27 and HeaderHeight 39.
            double extra = formattedText.Height - settings.Font.SizeInPoints * typeface.CapsHeight;
            RowHeight = formattedText.Height + 2 * extra;
            HeaderHeight = formattedText.Height + 4 * extra;

            // Raised explicitly because both heights are plain auto-properties with private
            // setters.
            this.RaisePropertyChanged(() => RowHeight);
            this.RaisePropertyChanged(() => HeaderHeight);
        }

        void IWpfLevel2ViewModelBg.RereadRowsFromModel()
        {
            RereadRowsInfo(model.Bids, bids);
            RereadRowsInfo(model.Asks, asks, reversedOrder: IsVertical);
            pulser.Resume();
        }

        private void RereadRowsInfo(List<Level2Record> modelRows, IList<WpfLevel2RowViewModel> view, bool reversedOrder = false)
        {
            // Reversal works on a reversed copy of the list: with 3 asks, model ask 0 lands in the
            // last (70th) row, asks 1 and 2 in the two rows above, and the first 67 rows are
            // hidden.
            if (reversedOrder)
            {
                RereadRowsInfo(modelRows, new List<WpfLevel2RowViewModel>(view.Reverse()), false);
                return;
            }

            // A feed id listed in AllowedMMs but not marked visible is hidden; ids absent from
            // AllowedMMs are always shown.
            HashSet<string> visible = new HashSet<string>(Settings.AllowedMMs.Where(item => item.Visible).Select(item => item.Header));
            HashSet<string> allowed = new HashSet<string>(Settings.AllowedMMs.Select(item => item.Header));

            for (int i = 0; i < view.Count; ++i)
            {
                WpfLevel2RowViewModel viewModel = view[i];
                if (i >= modelRows.Count)
                {
                    viewModel.Hide();
                    continue;
                }
                Level2Record rowInfo = modelRows[i];
                // A hidden row keeps its slot: view index i shows model row i or nothing, so later
                // rows do not move up.
                if (allowed.Contains(rowInfo.FeedId) && !visible.Contains(rowInfo.FeedId))
                {
                    viewModel.Hide();
                    continue;
                }
                viewModel.UpdateBy(model.MaxSize, rowInfo, Settings);
            }
        }
    }
}
