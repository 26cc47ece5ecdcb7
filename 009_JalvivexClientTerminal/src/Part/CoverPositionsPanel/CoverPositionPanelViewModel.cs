/*
 * Backs a panel of cover buttons and a manual trade button. Each button is bound to a command that
 * logs the click and asks the execution service to cover positions, either for the current login
 * or for the selected position keys. Any rejected tickers are shown together in one error box.
 * Dependencies arrive through Init after construction, and panel settings arrive through
 * ApplySettings. Init must run first, because the visibility getters and the settings refresh use
 * the services without null checks. Each settings change re-raises the four visibility properties
 * and pushes both default cover destinations into the execution service.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Jalvivex.Common.Transport.Tcp.Messages.Data;
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Jalvivex.ClientTerminal.Framework.Manager;
using Jalvivex.ClientTerminal.Framework.Wpf;
using ICurrentUserService = Jalvivex.ClientApi.Auth.ICurrentUserService;
using IExecutionCommandService = Jalvivex.ClientApi.Exec.IExecutionCommandService;
using Jalvivex.ClientTerminal.Framework.Wpf.Commands;
using System.Windows.Input;
using Jalvivex.ClientApi.Exec;
using Jalvivex.ClientTerminal.Framework;
using Jalvivex.ClientTerminal.Part.ManualTradeForm;
using Jalvivex.ClientTerminal.Part.PositionsControl;
using Jalvivex.Common.Utils.Extensions;
using Castle.Core;
using NLog;
using NLog.Fluent;

namespace Jalvivex.ClientTerminal.Part.CoverPositionsPanel
{
    /// <summary>
    /// Instances are made through AutoNotifyPropertyChangedProxyCreator, as the view does, which is
    /// why the constructor below is protected.
    /// </summary>
    [Interceptor(typeof(AutoNotifyPropertyChangedInterceptor))]
    public class CoverPositionPanelViewModel : AutoNotifyBaseClass
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        private readonly ICommand coverSelectedPositions;

        private readonly ICommand coverAllShortPositions;

        private readonly ICommand coverAllLongPositions;

        private readonly ICommand coverAllPositions;

        private readonly ICommand manualTradeCommand;
        /// <summary>
        /// Null until ApplySettings runs; while it is null, every settings-driven visibility
        /// property reads false.
        /// </summary>
        private CoverPositionsPanelSettings savedSettings;

        private ICurrentUserService currentUserService;

        private IExecutionCommandService executionCommandService;
        /// <summary>
        /// Supplies the keys currently selected elsewhere; it is invoked on each click, so it
        /// reflects the selection at that moment.
        /// </summary>
        private Func<IList<PositionKey>> selectedPositionsGetter;
        private ManualTradeFormService manualTradeFormService;

        /// <summary>
        /// The commands are built once here and handed out unchanged by the read-only properties
        /// below.
        /// </summary>
        protected CoverPositionPanelViewModel()
        {
            coverSelectedPositions = new SimpleDelegateCommand(CoverSelected);
            coverAllShortPositions = new SimpleDelegateCommand(CoverAllShort);
            coverAllLongPositions = new SimpleDelegateCommand(CoverAllLong);
            coverAllPositions = new SimpleDelegateCommand(CoverAll);
            manualTradeCommand = new SimpleDelegateCommand(ManualTrade);
    }

        /// <summary>
        /// Stores the dependencies and then re-raises IsManualTradeButtonVisible, which reads false
        /// until currentUserService is set, so bindings pick up the real value.
        /// </summary>
        public void Init(ICurrentUserService currentUserService,
                        IExecutionCommandService executionCommandService, 
                        Func<IList<PositionKey>> selectedPositionsGetter, 
                        ManualTradeFormService manualTradeFormService)
        {
            this.currentUserService = currentUserService;
            this.executionCommandService = executionCommandService;
            this.selectedPositionsGetter = selectedPositionsGetter;
            this.manualTradeFormService = manualTradeFormService;
            
            RaisePropertyChanged(() => IsManualTradeButtonVisible);
        }

        private void ManualTrade(ICommand sender, object commandparameter)
        {
            logger.Info("ManualTradeRequest button clicked");

            // Only the first selected key is used: the form opens for it and the method returns.
            // With nothing selected the loop body never runs and the form opens with null.
            foreach (var positionKey in selectedPositionsGetter.Invoke())
            {
                manualTradeFormService.ShowManualTradeForm(positionKey);
                return;
            }
            manualTradeFormService.ShowManualTradeForm(null);
            
        }

        private void CoverAllShort(ICommand sender, object commandParameter)
        {
            logger.Info("CoverAllShort button clicked");
            // FindLoginSync supplies the login, and the returned dictionary of rejected tickers
            // goes straight to ShowNotCovered, so an empty result shows nothing.
            var notCovered = executionCommandService.CoverAllShort(currentUserService.FindLoginSync());
            ShowNotCovered(notCovered);
        }

        private void CoverAllLong(ICommand sender, object commandParameter)
        {
            logger.Info("CoverAllLong button clicked");
            var notCovered = executionCommandService.CoverAllLong(currentUserService.FindLoginSync());
            ShowNotCovered(notCovered);
        }

        private void CoverAll(ICommand sender, object commandParameter)
        {
            logger.Info("CoverAll button clicked");
            var notCovered = executionCommandService.CoverAll(currentUserService.FindLoginSync());
            ShowNotCovered(notCovered);
        }

        private void CoverSelected(ICommand sender, object commandParameter)
        {
            logger.Info("CoverSelected button clicked");
            // Per-key results are gathered here so all rejections surface in one message box
            // rather than one box per position.
            var notCovered = new Dictionary<TickerInSegment, RejectReasons>();
            foreach (var positionKey in selectedPositionsGetter.Invoke())
            {
                // Each key is sent as its own request; a result without a value adds nothing to
                // the dictionary.
                var rejectReason = executionCommandService.CoverPositionForTicker(positionKey.TraderId,
                    positionKey.SegmentId,
                    positionKey.Ticker);
            
                if (rejectReason.HasValue)
                {
                    // The entry is keyed by ticker and segment only, so keys of different traders
                    // with the same ticker and segment map to the same dictionary key.
                    notCovered.TryAdd(new TickerInSegment(positionKey.Ticker, positionKey.SegmentId),
                        () => rejectReason.Value);
                }
            }
            ShowNotCovered(notCovered);
        }
        
        private void ShowNotCovered(Dictionary<TickerInSegment, RejectReasons> notCovered)
        {
            // An empty dictionary means nothing was rejected, so no box appears.
            if (!notCovered.Any())
            {
                return;
            }
            // Shows a header line followed by one "key - reason" line per entry; for two rejects
            // the text has three lines. Both fixed strings pass through Framework.Strings.T.
            WpfMessageBox.Show(ThreadPresenterService.GetCurrentThreadPresenter(),
                Framework.Strings.T("Following tickers are not covered:") +
                Environment.NewLine + string.Join(Environment.NewLine,
                                            notCovered.Select(nc => $"{nc.Key} - {nc.Value}")),
                Framework.Strings.T("Request error!"),
                System.Windows.Forms.MessageBoxButtons.OK,
                System.Windows.Forms.MessageBoxIcon.Hand,
                System.Windows.Forms.MessageBoxDefaultButton.Button1);
        }

        public ICommand CoverAllPositions
        {
            get { return coverAllPositions; }
        }

        public ICommand ManualTradeCommand
        {
            get { return manualTradeCommand; }
        }

        public ICommand CoverSelectedPositions
        {
            get { return coverSelectedPositions; }
        }

        public ICommand CoverAllLongPositions
        {
            get { return coverAllLongPositions; }
        }

        public ICommand CoverAllShortPositions
        {
            get { return coverAllShortPositions; }
        }

        /// <summary>
        /// Hidden before settings arrive and for any user that IsManagerOrFailSync reports as a
        /// manager; otherwise the settings value decides. The long and short variants below follow
        /// the same rule.
        /// </summary>
        public bool IsCoverAllButtonVisible
        {
            get
            {
                if (savedSettings == null)
                {
                    return false;
                }

                return !currentUserService.IsManagerOrFailSync() && savedSettings.IsCoverAllButtonVisible;
            }
        }

        /// <summary>
        /// Unlike the other cover buttons, this one has no manager check.
        /// </summary>
        public bool IsCoverSelectedButtonVisible
        {
            get
            {
                if (savedSettings == null)
                {
                    return false;
                }

                return savedSettings.IsCoverSelectedButtonVisible;
            }
        }

        /// <summary>
        /// False until Init has supplied the user service, or when no current user is found; true
        /// only for the Trader role.
        /// </summary>
        public bool IsManualTradeButtonVisible =>
            currentUserService?.FindCurrentUserSync()?.Role == UserRole.Trader;
        
        public bool IsCoverLongsButtonVisible
        {
            get
            {
                if (savedSettings == null)
                {
                    return false;
                }

                return !currentUserService.IsManagerOrFailSync() && savedSettings.IsCoverLongsButtonVisible;
            }
        }

        public bool IsCoverShortsButtonVisible
        {
            get
            {
                if (savedSettings == null)
                {
                    return false;
                }

                return !currentUserService.IsManagerOrFailSync() && savedSettings.IsCoverShortsButtonVisible;
            }
        }

        /// <summary>
        /// Detaching from the previous settings object keeps it from driving this view model once
        /// it has been replaced. The argument must be non-null, as it is dereferenced at once.
        /// </summary>
        public void ApplySettings(CoverPositionsPanelSettings settings)
        {
            if (savedSettings != null)
            {
                savedSettings.PropertyChanged -= OnSavedSettingsPropertyChanged;
            }

            savedSettings = settings;
            savedSettings.PropertyChanged += OnSavedSettingsPropertyChanged;
            UpdatePropertiesFromSettings();
        }

        private void OnSavedSettingsPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdatePropertiesFromSettings();
        }

        /// <summary>
        /// Runs on every settings property change, whichever property changed, so all four
        /// visibilities are re-raised and both destinations are re-sent each time.
        /// </summary>
        private void UpdatePropertiesFromSettings()
        {
            RaisePropertyChanged(() => IsCoverAllButtonVisible);
            RaisePropertyChanged(() => IsCoverLongsButtonVisible);
            RaisePropertyChanged(() => IsCoverSelectedButtonVisible);
            RaisePropertyChanged(() => IsCoverShortsButtonVisible);
            // Requires Init to have set executionCommandService already.
            executionCommandService.SetDefaultDestination(Config.Enums.MajorMarkets.USMARKET,
                savedSettings.DefaultUSCoverDestination);
            executionCommandService.SetDefaultDestination(Config.Enums.MajorMarkets.USUSDT,
                savedSettings.DefaultUSUSDTCoverDestination);
        }
    }
}
