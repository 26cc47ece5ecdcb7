/*
 * Drives a dynamic Level 2 view by polling its view model on a timer and passing the view's
 * price-level clicks on to subscribers. The constructor hands every service to the view model,
 * subscribes to the view's click event and starts the timer. Each tick asks the view model to
 * check for L2 updates, and a non-blocking gate skips ticks that overlap a refresh still running.
 * HandleViewDestroyed disposes the timer and then destroys the view.
 */
using System;
using System.Threading;
using System.Timers;
using Jalvivex.ClientApi.Auth;
using Jalvivex.ClientApi.Data;
using Jalvivex.ClientApi.Exec;
using Jalvivex.ClientTerminal.Framework.Linkage.Data;
using Jalvivex.ClientTerminal.Framework.Linkage.Execution;
using Jalvivex.ClientTerminal.Framework.Manager;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Settings.Applier;
using Jalvivex.ClientTerminal.Part.Level2Control;
using Jalvivex.Common.Utils;
using NLog;

namespace Jalvivex.ClientTerminal.Part.DynamicLevel2Control
{
    public class DynamicLevel2ControlPresenter : IDynamicLevel2ControlObserver, ILevel2Presenter, IDisposablePresenter
    {
        private const int FramesPerSecond = 60;
        /// <summary>
        /// Integer division gives 1000 / 60 = 16 ms, so the timer fires about 62.5 times per second
        /// rather than exactly 60.
        /// </summary>
        private const int IntervalBetweenFramesInMilliseconds = 1000 / FramesPerSecond;
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        private readonly IDynamicLevel2ControlView view;

        private readonly System.Timers.Timer snapshotsTimer = new System.Timers.Timer(IntervalBetweenFramesInMilliseconds);
        /// <summary>
        /// Starts signaled so the first tick can refresh. It serves as a try-lock between timer
        /// callbacks, which can run concurrently on pool threads.
        /// </summary>
        private readonly AutoResetEvent readyToRefresh = new AutoResetEvent(true);

        public DynamicLevel2ControlPresenter(
            IDynamicLevel2ControlView view,
            ILinkDataService dataService,
            IExecutionServiceRouter managerExecutionService,
            ILinkableExecutionQueryService executionQueryService,
            ILevel2Provider level2Provider,
            ITradingModeIdentity tradingModeIdentity)
        {
            this.view = view;
            // The constant 500 is passed through as given; its meaning is defined by the view
            // model.
            view.ViewModel.Init(dataService, tradingModeIdentity, managerExecutionService, executionQueryService, level2Provider, 500);
            view.PriceLevelClicked += OnViewPriceLevelClicked;
            snapshotsTimer.Elapsed += Refresh;
            snapshotsTimer.Start();
        }

        private void OnViewPriceLevelClicked(object sender, PriceLevelClickedEventArgs priceLevelClickedEventArgs)
        {
            RaisePriceLevelClicked(priceLevelClickedEventArgs);
        }

        public void ApplySettings(IDynamicLevel2ControlSettingsFrontend settings)
        {
            view.ApplySettings(settings);
        }

        public void HandleViewDestroyed()
        {
            // The timer is disposed before the view is destroyed so that it stops scheduling
            // refreshes against the view.
            snapshotsTimer.Dispose();
            view.Destroy();
        }

        public event EventHandler<PriceLevelClickedEventArgs> PriceLevelClicked;

        private void RaisePriceLevelClicked(PriceLevelClickedEventArgs args)
        {
            EventUtil.Raise(PriceLevelClicked, this, args);
        }

        public void CenterDynamicView()
        {
            view.CenterView();
        }

        private void Refresh(object sender, ElapsedEventArgs elapsedEventArgs)
        {
            // A zero timeout makes this a non-blocking check: if another tick still holds the
            // gate, this tick returns at once instead of queuing.
            if (readyToRefresh.WaitOne(TimeSpan.Zero))
            {
                try
                {
                    view.ViewModel.CheckL2Updated();
                }
                catch (Exception exc)
                {
                    logger.Error(exc, "Unhandled exception during handling of L2 snapshot");
                    // The exception is logged and then rethrown, and the finally block still
                    // reopens the gate so later ticks keep refreshing.
                    throw;
                }
                finally
                {
                    readyToRefresh.Set();
                }
            }
        }
    }
}
