/*
 * Drives a tray popup that shows one message-box alert at a time, together with counts of unseen
 * blue and red message-box alerts. An alert reaches the popup in one of two ways: from the
 * AlertTriggered event, or from unseen storage history when Init runs. Each way fills the display
 * properties through UpdateData and then calls Show through _uiResolver. Acknowledging the
 * displayed rule, through SetViewed or through the storage's AcknowledgeChanged event, moves the
 * popup to the next unseen message-box record or hides it. Init must run before any Show or Hide,
 * because both go through _content.
 */
using System;
using System.Linq;
using System.Media;
using System.Windows.Input;
using Castle.Core;
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Jalvivex.ClientTerminal.Framework.Manager;
using Jalvivex.ClientTerminal.Framework.Threading;
using Jalvivex.ClientTerminal.Framework.Threading.Resolution;
using Jalvivex.ClientTerminal.Part.Alerts.Models;
using Jalvivex.ClientTerminal.Part.Alerts.Service;
using Jalvivex.ClientTerminal.Part.Alerts.Storage;
using Jalvivex.ClientTerminal.Part.Alerts.View;
using Jalvivex.ClientTerminal.Part.Tray;
using Jalvivex.Common.Utils;
using NLog;

namespace Jalvivex.ClientTerminal.Part.Alerts.Tray
{
    /// <summary>
    /// The display properties below are virtual so that the interceptor named here can raise change
    /// notifications when they are set.
    /// </summary>
    [Interceptor(typeof(AutoNotifyPropertyChangedInterceptor))]
    public class AlertsTrayViewModel : AutoNotifyBaseClass, IDisposable, IAlertsTrayViewModelBg, IAlertsTrayViewModelUi
    {
        private readonly NLog.Logger _logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Both resolvers are handles to this same object, produced by the context resolution set
        /// up in the constructor; Show and Hide are always called through _uiResolver rather than
        /// directly.
        /// </summary>
        private readonly IAlertsTrayViewModelUi _uiResolver;
        private readonly IAlertsTrayViewModelBg _bgResolver;
        private readonly IDisposable _contextResolverHandle;
        private readonly IWindowManager _windowManager;
        private readonly IAlertsHistoryStorage _historyStorage;
        private readonly IAlertEventsProvider _eventsProvider;
        /// <summary>
        /// Null until Init; Show and Hide dereference it.
        /// </summary>
        private ITrayContent _content;
        #region Dependency properties

        /// <summary>
        /// The rule whose alert is currently on screen; SetViewed and the acknowledgement handler
        /// match records against its Id.
        /// </summary>
        public virtual AlertRule TriggeredOff { get; set; }
        public virtual string FormattableCondition { get; set; }
        public virtual LocalizedString FormattableTrigger { get; set; }
        /// <summary>
        /// Counts of all unseen message-box records by category, recomputed on every UpdateData,
        /// not only for the displayed rule.
        /// </summary>
        public virtual int UnviewedBlue { get; set; }
        public virtual int UnviewedRed { get; set; }

        #endregion

        public ICommand ShowAllUnviewedCommand { get; private set; }
        public ICommand SetViewedCommand { get; private set; }

        public AlertsTrayViewModel(
            IDispatcherProvider uiDispatcher,
            IWindowManager windowManager,
            IAlertsHistoryStorage historyStorage,
            IAlertEventsProvider eventsProvider)
        {
            _contextResolverHandle = ContextResolutionUtil
                .SetupContextResolution(uiDispatcher, this, out _uiResolver, out _bgResolver);
            _windowManager = windowManager;
            _historyStorage = historyStorage;
            // Both subscriptions are removed in Dispose.
            _historyStorage.AcknowledgeChanged += OnHistoryRecordAcknowledgeChanged;
            _eventsProvider = eventsProvider;
            _eventsProvider.AlertTriggered += OnAlertTriggered;

            ShowAllUnviewedCommand = new ShowAllUnviewedCommand(this);
            SetViewedCommand = new SetViewedCommand(this);
        }

        /// <summary>
        /// Must be separate function in order for Derived class to be able to use Proxy pattern
        /// </summary>
        public static AlertsTrayViewModel Create(IDispatcherProvider uiDispatcher)
        {
            return ContextCheckingProxyCreatorWithDependencyResolution.Instance.Create<AlertsTrayViewModel,
                IAlertsTrayViewModelUi, IAlertsTrayViewModelBg>(uiDispatcher);
        }

        public void Dispose()
        {
            _historyStorage.AcknowledgeChanged -= OnHistoryRecordAcknowledgeChanged;
            _eventsProvider.AlertTriggered -= OnAlertTriggered;
        }

        /// <summary>
        /// Called from the view's VisibilityManager setter, so the popup can surface alerts that
        /// were already unseen before the view existed.
        /// </summary>
        public void Init(ITrayContent content)
        {
            _content = content;

            // Records flagged only for sound are skipped here; a record needs the MessageBox flag
            // to be shown.
            var firstHistoryRecord = _historyStorage
                .GetUnseenHistory()
                .FirstOrDefault(x => x.AlertRule.NotificationType.HasFlag(AlertNotificationType.MessageBox));
            if (firstHistoryRecord == null)
            {
                return;
            }
            // Sound is played only if the chosen record also carries the Sound flag, e.g.
            // MessageBox|Sound plays a sound and shows the popup, while MessageBox alone only
            // shows it.
            if (firstHistoryRecord.AlertRule.NotificationType.HasFlag(AlertNotificationType.Sound))
            {
                SystemSounds.Exclamation.Play();
            }

            UpdateData(firstHistoryRecord.AlertRule);
            _uiResolver.Show();
        }

        public void ShowAllUnviewed()
        {
            // The window check comes before AcknowledgeAll, so when no window is available nothing
            // is acknowledged and the popup stays as it was.
            var presenter = (AlertTablesFormPresenter)_windowManager.Get(typeof(AlertTablesFormPresenter));
            if (presenter == null)
            {
                throw new InvalidOperationException("Can't create window");
            }

            _historyStorage.AcknowledgeAll();

            _uiResolver.Hide();
            // Opens the alert tables window on its History tab after everything has been marked
            // seen.
            presenter.ActivateView(AlertTablesTab.History);
        }

        public void SetViewed()
        {
            // Only the first unseen record of the displayed rule is acknowledged; other unseen
            // records of the same rule stay unseen and can be shown next.
            var triggeredVisibleTheOnTop = _historyStorage
                .GetUnseenHistory()
                .FirstOrDefault(x => x.AlertRule.Id == TriggeredOff.Id);
            if (triggeredVisibleTheOnTop != null)
            {
                _historyStorage.AcknowledgeAlertRecord(triggeredVisibleTheOnTop);
            }

            // Re-queried after acknowledging so the record just seen is no longer first. Example:
            // unseen A (rule 1) and B (rule 2) with rule 1 displayed; A is acknowledged, B becomes
            // first and is shown; with nothing left, the popup hides.
            var firstHistoryRecord = _historyStorage
                .GetUnseenHistory()
                .FirstOrDefault(x => x.AlertRule.NotificationType.HasFlag(AlertNotificationType.MessageBox));
            if (firstHistoryRecord == null)
            {
                _uiResolver.Hide();
                return;
            }

            UpdateData(firstHistoryRecord.AlertRule);
        }

        /// <summary>
        /// Explicit interface members, reached only through _uiResolver.
        /// </summary>
        void IAlertsTrayViewModelUi.Show()
        {
            _content.VisibilityManager.Show(_content);
        }

        void IAlertsTrayViewModelUi.Hide()
        {
            _content.VisibilityManager.Hide(_content);
        }

        /// <summary>
        /// Sets every display property for the popup from one rule and refreshes the unseen counts
        /// from storage.
        /// </summary>
        private void UpdateData(AlertRule rule)
        {
            TriggeredOff = rule;
            FormattableCondition = DisplayNameUtils.GetEnumValueDisplayName(rule.Condition);
            // A trigger value other than these three leaves FormattableTrigger holding the
            // previous rule's text.
            switch (rule.Trigger)
            {
                case AlertTrigger.LastPrice:
                    FormattableTrigger = Strings.T("Last Price");
                    break;
                case AlertTrigger.Bid:
                    FormattableTrigger = Strings.T("Bid");
                    break;
                case AlertTrigger.Ask:
                    FormattableTrigger = Strings.T("Ask");
                    break;
            }

            // Example: three unseen message-box records, two Blue and one Red, give UnviewedBlue 2
            // and UnviewedRed 1; sound-only records are not counted.
            var triggeredTheseInPast = _historyStorage
                .GetUnseenHistory()
                .Where(x => x.AlertRule.NotificationType.HasFlag(AlertNotificationType.MessageBox)).ToList();
            UnviewedBlue = triggeredTheseInPast.Count(x => x.AlertRule.Category == AlertCategory.Blue);
            UnviewedRed = triggeredTheseInPast.Count(x => x.AlertRule.Category == AlertCategory.Red);
        }

        private void OnAlertTriggered(object sender, AlertEventArgs e)
        {
            // The sound plays even for alerts that will not open the popup.
            if (e.AlertRule.NotificationType.HasFlag(AlertNotificationType.Sound))
            {
                SystemSounds.Exclamation.Play();
            }

            if (!e.AlertRule.NotificationType.HasFlag(AlertNotificationType.MessageBox))
            {
                return;
            }
            
            UpdateData(e.AlertRule);
            _uiResolver.Show();
        }

        private void OnHistoryRecordAcknowledgeChanged(AlertHistoryRecord historyRecord)
        {
            // Ignores acknowledgements of other rules, and any acknowledgement made before a rule
            // has been displayed.
            if (TriggeredOff == null || historyRecord.AlertRule.Id != TriggeredOff.Id)
            {
                return;
            }
            SetViewed();
        }
    }
}
