/*
 * Presents the Alerts window, which shows alert rules and alert history on two tabs. The
 * constructor builds one child presenter per tab from the view's rules and history controls and
 * registers both for disposal with the base presenter. Settings arrive through a
 * SimpleSettingsApplier that calls ApplySettings. ApplySettings passes each grid's settings to its
 * child presenter, then hands the whole settings object to the view, and finally raises
 * CaptionChanged. ActivateView lets a caller open a given tab and, on the Active tab, ask for a
 * rule to be selected. The selected tab itself is stored in the view model, not in the presenter.
 */
using System;
using System.Collections.Generic;
using Jalvivex.ClientTerminal.Framework;
using Jalvivex.ClientTerminal.Framework.Hotkeys;
using Jalvivex.ClientTerminal.Framework.Manager;
using Jalvivex.ClientTerminal.Framework.Manager.Views;
using Jalvivex.ClientTerminal.Framework.Menu;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Settings.Applier;
using Jalvivex.ClientTerminal.Part.Alerts.Service;
using Jalvivex.ClientTerminal.Part.Alerts.Storage;
using Jalvivex.ClientTerminal.Part.Settings;
using Jalvivex.Common.Utils;
using Strings = Jalvivex.ClientTerminal.Framework.Strings;

namespace Jalvivex.ClientTerminal.Part.Alerts.View
{
  /// <summary>
  /// Both installer attributes name AlertTablesFormSettingsInstaller, which supplies the default
  /// settings, the settings group and the editor pane.
  /// </summary>
  [MenuWindow(AllowCreation = false, GroupCaption = "T(Alerts)", MenuName = "T(_Windows)", MenuPosition = 3.0,
    GroupPosition = 10.0, ShowCreated = false, AutomationId = "NewAlertTablesMenuItem")]
  [SettingsInstallerType(typeof (AlertTablesFormSettingsInstaller))]
  [SettingsInterfaceInstallerType(typeof (AlertTablesFormSettingsInstaller))]
  public class AlertTablesFormPresenter : ManagedPresenterBase, IAlertTablesFormObserver, ISettingsAwareWindow<AlertTablesFormSettings>, IMenuWindow
  {
    private readonly SimpleSettingsApplier<AlertTablesFormSettings> _settingsApplier;
    private readonly IAlertTablesFormView _view;
    private readonly global::Jalvivex.ClientTerminal.Part.Alerts.View.Rules.AlertRulesControlPresenter _rulesControlPresenter;
    private readonly global::Jalvivex.ClientTerminal.Part.Alerts.View.History.AlertsHistoryControlPresenter _historyControlPresenter;
    public const string AlertTablesCategoryId = "AllAlertTables";
    public const string AlertTablesPersistentId = "AlertTablesForm";
    private Guid _uniqueId = Guid.NewGuid();

    /// <summary>
    /// The parameters argument defaults to null and is passed to the base presenter unchanged.
    /// </summary>
    public AlertTablesFormPresenter(IAlertTablesFormView view, IHotkeyManager hotkeyManager,
      IAlertRulesStorage rulesStorage, IAlertRulesProvider rulesProvider, IAlertsHistoryStorage historyStorage, IAlertEventsProvider eventsProvider,
      Dictionary<string, object> parameters = null)
      : base(view, parameters, hotkeyManager)
    {
      _settingsApplier = new SimpleSettingsApplier<AlertTablesFormSettings>(ApplySettings);
      _view = view;

      // Each child presenter is built on the sub-control the view returns for its tab, so the view
      // must be able to supply both controls during construction.
      _rulesControlPresenter = new global::Jalvivex.ClientTerminal.Part.Alerts.View.Rules.AlertRulesControlPresenter(view.GetRulesControl(), rulesStorage, rulesProvider, eventsProvider);
      AddDisposablePresenter(_rulesControlPresenter);

      _historyControlPresenter = new global::Jalvivex.ClientTerminal.Part.Alerts.View.History.AlertsHistoryControlPresenter(view.GetHistoryControl(), historyStorage);
      AddDisposablePresenter(_historyControlPresenter);
    }

    /// <summary>
    /// Only newSettings is used. The two grids are updated first, then the view, and the caption
    /// event is raised last.
    /// </summary>
    private void ApplySettings(AlertTablesFormSettings oldSettings, AlertTablesFormSettings newSettings)
    {
      _rulesControlPresenter.ApplySettings(newSettings.RulesGridSettings);
      _historyControlPresenter.ApplySettings(newSettings.HistoryGridSettings);
      _view.ApplySettings(newSettings);
      ProcessSettings();
    }

    /// <summary>
    /// Caption is a constant translated string, so raising the event only prompts listeners to read
    /// it again.
    /// </summary>
    private void ProcessSettings()
    {
      RaiseCaptionChanged();
    }

    /// <summary>
    /// The tab is set before activation, so the view opens on the requested tab. A rule id is
    /// accepted only for the Active tab, where it goes to the rules view model as ExpectedRuleId.
    /// With History the method throws NotSupportedException, and with any other enum value it
    /// throws ArgumentOutOfRangeException. With a null id any tab is accepted and nothing is
    /// selected. Example: ActivateView(AlertTablesTab.History) opens History, but
    /// ActivateView(AlertTablesTab.History, someId) throws only after the tab has been switched and
    /// the view activated.
    /// </summary>
    public void ActivateView(AlertTablesTab activatedTab, Guid? selectedRuleId = null)
    {
      SelectedTab = activatedTab;
      ActivateView();
      if (selectedRuleId != null)
      {
        switch (activatedTab)
        {
          case AlertTablesTab.Active:
            _view.GetRulesControl().ViewModel.ExpectedRuleId = selectedRuleId;
            break;
          case AlertTablesTab.History:
            throw new NotSupportedException(
              "History tab item cannot be selected programmatically out of the history tab");
          default:
            throw new ArgumentOutOfRangeException("activatedTab", activatedTab, null);
        }
      }
    }

    /// <summary>
    /// The value is read from and written to the view model directly, with no copy kept in the
    /// presenter.
    /// </summary>
    public AlertTablesTab SelectedTab
    {
      get { return this._view.ViewModel.SelectedTab; }
      set { this._view.ViewModel.SelectedTab = value; }
    }

    /// <summary>
    /// Returns true for any parameter set, including null.
    /// </summary>
    public override bool IsSame(Dictionary<string, object> parameters)
    {
      return true;
    }

    /// <summary>
    /// Each read allocates a new one-element array holding the view.
    /// </summary>
    public override object[] Additional
    {
      get { return new object[] {_view}; }
    }

    public override string Caption
    {
      get { return Strings.T("Alerts"); }
    }

    private void RaiseCaptionChanged()
    {
      EventUtil.Raise(CaptionChanged, this, new EventArgs());
    }

    public override string WindowType
    {
      get { return Strings.T("Alerts"); }
    }

    public override event EventHandler CaptionChanged;


    /// <summary>
    /// Activation is handed to the view once it reports that it has loaded.
    /// </summary>
    public void HandleLoaded()
    {
      _view.ActivateView();
    }

    #region IMenuAware implementation

    /// <summary>
    /// The persist id and the category id are constants, so every instance reports the same pair.
    /// </summary>
    public string PersistId
    {
      get { return AlertTablesPersistentId; }
    }

    public string CategoryId
    {
      get { return AlertTablesCategoryId; }
    }

    public event EventHandler<SettingsIdChangedEventArgs> CategoryChanged;
    public event EventHandler<SettingsIdChangedEventArgs> PersistIdChanged;

    /// <summary>
    /// The explicit non-generic accessor and the generic accessor both return the same applier
    /// instance.
    /// </summary>
    ISettingsApplier ISettingsAware.SettingsApplier
    {
      get { return _settingsApplier; }
    }

    public ISettingsApplier<AlertTablesFormSettings> SettingsApplier
    {
      get { return _settingsApplier; }
    }

    #endregion
  }
}
