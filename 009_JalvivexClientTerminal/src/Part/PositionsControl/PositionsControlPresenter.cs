/*
 * Connects a positions view to the client services and relays the view's selection events to
 * outside listeners. The constructor hands every service to the view model first and only then
 * attaches itself as the view's observer. The remaining public methods pass settings, the ticker
 * selection and the filter straight through to the same view model. The presenter keeps no state
 * of its own besides the view.
 */
using System;
using Jalvivex.ClientApi.Auth;
using Jalvivex.ClientApi.Data;
using Jalvivex.ClientApi.Exec;
using Jalvivex.ClientApi.Users;
using Jalvivex.ClientTerminal.Framework.Linkage.Execution;
using Jalvivex.ClientTerminal.Framework.Manager;
using Jalvivex.Common.Data.Generic;
using Jalvivex.Common.Transport.Tcp.Messages.UsersInventory;
using Jalvivex.Common.Utils;

namespace Jalvivex.ClientTerminal.Part.PositionsControl
{
    /// <summary>
    /// Payload for a selection change: the ticker and segment of the newly selected position row.
    /// </summary>
    public class SelectedPositionChangedEventArgs : EventArgs
    {
        private readonly string ticker;
        private readonly Guid segmentId;

        public SelectedPositionChangedEventArgs(string ticker, Guid segmentId)
        {
            this.ticker = ticker;
            this.segmentId = segmentId;
        }

        public string Ticker => ticker;

        public Guid SegmentId => segmentId;
    }

    /// <summary>
    /// Stays the observer of one view from construction until that view is destroyed.
    /// </summary>
    public class PositionsControlPresenter : IPositionsControlObserver, IDisposablePresenter
    {
        private readonly IPositionsControlView view;

        public PositionsControlPresenter(
            IPositionsControlView view, 
            ILevel1PushProvider level1Provider, 
            ILinkableExecutionQueryService executionQueryService,
            PositionsTableMode positionsTableMode,
            IResetExecutionService resetExecutionService,
            IParametersProvider<ImmutableTradingParameters> traderParametersProvider,
            ICurrentUserService currentUserService,
            INativeAccountIdProvider nativeAccountIdProvider,
            ITickerInfoProvider tickerInfoProvider,
            ExecutionWarmUpService executionWarmUpService
        )
        {
            this.view = view;
            // Services go to the view model before Attach, so they are in place by the time the
            // view can call back into this presenter.
            view.ViewModel.ApplyServices(
                level1Provider,
                executionQueryService,
                positionsTableMode,
                resetExecutionService,
                traderParametersProvider,
                currentUserService,
                nativeAccountIdProvider,
                tickerInfoProvider,
                executionWarmUpService
            );
            // From here on the view reports selection changes and its own destruction through the
            // Handle methods below.
            view.Attach(this);
        }

        // INTERFACE METHODS
        // view event handlers
        public event EventHandler<SelectedPositionChangedEventArgs> SelectedPositionChanged;

        /// <summary>
        /// Called by the view; it wraps the ticker and segment into event args and raises the event
        /// with this presenter as sender.
        /// </summary>
        public void HandleSelectedPositionChanged(string ticker, Guid segmentId)
        {
            SelectedPositionChanged.Raise(this, new SelectedPositionChangedEventArgs(ticker, segmentId));
        }

        /// <summary>
        /// The view is the one that signals its own destruction, and the presenter answers by
        /// disposing it.
        /// </summary>
        public void HandleViewDestroyed()
        {
            view.Dispose();
        }

        /// <summary>
        /// Settings are not stored here; the view model applies them directly.
        /// </summary>
        public void ApplySettings(IPositionsControlSettingsFrontend settings)
        {
            view.ViewModel.ApplySettings(settings);
        }

        /// <summary>
        /// Note the argument order: segment id comes before ticker here, but after it in the
        /// selection event.
        /// </summary>
        public void SetTickerSelection(Guid segmentId, string ticker)
        {
            view.ViewModel.SetTickerSelection(segmentId, ticker);
        }

        /// <summary>
        /// The filter text is handed unchanged to the view model.
        /// </summary>
        public void SetFilter(string filter)
        {
            view.ViewModel.SetFilter(filter);
        }
    }
}
