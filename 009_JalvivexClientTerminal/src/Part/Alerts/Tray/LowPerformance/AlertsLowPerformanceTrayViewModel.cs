/*
 * The inspector's too-many-rules and normal-count events drive the tray notice: each handler calls
 * Show or Hide through _uiResolver, which ContextResolutionUtil sets up with the UI dispatcher.
 * The explicit interface members then act on the tray content passed to Init. Until Init, that
 * content is null and Show and Hide do nothing, so Init itself shows the notice when the inspector
 * already reports too many rules. Dispose unhooks both events before releasing the
 * context-resolution handle.
 */
using System;
using Jalvivex.ClientTerminal.Framework.Threading;
using Jalvivex.ClientTerminal.Framework.Threading.Resolution;
using Jalvivex.ClientTerminal.Part.Alerts.Service;
using Jalvivex.ClientTerminal.Part.Tray;

namespace Jalvivex.ClientTerminal.Part.Alerts.Tray.LowPerformance
{
    /// <summary>
    /// Background side of the notice's context resolution; nothing is queued there.
    /// </summary>
    public interface IAlertsLowPerformanceTrayViewModelBg
    {
    }

    /// <summary>
    /// Shows the tray notice while there are more alert rules than the terminal follows without
    /// slowing down, and hides it when their count is normal again.
    /// </summary>
    public class AlertsLowPerformanceTrayViewModel : IDisposable, IAlertsLowPerformanceTrayViewModelUi, IAlertsLowPerformanceTrayViewModelBg
    {
        private readonly IAlertsLowPerformanceTrayViewModelUi _uiResolver;
        private readonly IAlertsLowPerformanceTrayViewModelBg _bgResolver;
        private readonly IDisposable _contextResolverHandle;
        private readonly IAlertRulesInspector _inspector;
        private ITrayContent _content;

        public AlertsLowPerformanceTrayViewModel(IDispatcherProvider uiDispatcher, IAlertRulesInspector inspector)
        {
            // Both resolvers come out of this setup, and Dispose releases the handle it returns
            // last.
            _contextResolverHandle = ContextResolutionUtil
                .SetupContextResolution(uiDispatcher, this, out _uiResolver, out _bgResolver);
            _inspector = inspector;
            _inspector.TooManyRulesDetected += OnTooManyRulesDetected;
            _inspector.NormalRulesCountConfirmed += OnNormalRulesCountConfirmed;
        }

        public static AlertsLowPerformanceTrayViewModel Create(IDispatcherProvider uiDispatcher)
        {
            return ContextCheckingProxyCreatorWithDependencyResolution.Instance.Create<AlertsLowPerformanceTrayViewModel,
                IAlertsLowPerformanceTrayViewModelUi, IAlertsLowPerformanceTrayViewModelBg>(uiDispatcher);
        }

        public void Init(ITrayContent content)
        {
            _content = content;
            // This covers a state reached before Init, when an event found no content to show.
            if (_inspector.TooManyRules)
            {
                _uiResolver.Show();
            }
        }

        public void Dispose()
        {
            // Unhooking first keeps events from reaching the resolver once its handle is being
            // disposed.
            _inspector.TooManyRulesDetected -= OnTooManyRulesDetected;
            _inspector.NormalRulesCountConfirmed -= OnNormalRulesCountConfirmed;
            _contextResolverHandle.Dispose();
        }

        void IAlertsLowPerformanceTrayViewModelUi.Show()
        {
            // _content stays null until Init, so a call before Init has no effect.
            _content?.VisibilityManager.Show(_content);
        }

        void IAlertsLowPerformanceTrayViewModelUi.Hide()
        {
            _content?.VisibilityManager.Hide(_content);
        }

        /// <summary>
        /// The call goes through _uiResolver rather than straight to the explicit Show member.
        /// </summary>
        private void OnTooManyRulesDetected(object sender, EventArgs e)
        {
            _uiResolver.Show();
        }

        private void OnNormalRulesCountConfirmed(object sender, EventArgs e)
        {
            _uiResolver.Hide();
        }
    }
}
