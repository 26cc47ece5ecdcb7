/*
 * Defines the settings for the Alerts window. The backend holds the window settings, one
 * grid-settings backend per tab and the default open tab. The abstract frontend exposes these
 * values, falling back to a parent frontend where no value has been set. The frontend constructor
 * wraps each concrete grid backend in a proxy made by InpcRollbackProxyCreator. The Parent setter
 * then links each grid frontend to the parent's matching grid frontend.
 * AlertTablesFormSettingsInstaller supplies the defaults, the settings group description and the
 * editor pane, and the pane's column editors work on those same grid frontends.
 */
using System.Collections.Generic;
using Jalvivex.ClientTerminal.CustomControl.Grid;
using Jalvivex.ClientTerminal.Framework;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Settings.Library;
using Jalvivex.ClientTerminal.Part.Alerts.Storage.Settings;
using Jalvivex.ClientTerminal.Part.Settings;
using Jalvivex.ClientTerminal.Part.Settings.Pane;
using Jalvivex.ClientTerminal.Part.Settings.Pane.Editors;
using Jalvivex.ClientTerminal.Part.Settings.Pane.Editors.ColumnsCollectionEditor;
using Jalvivex.Common.Utils;
using Jalvivex.Config.Reader.Impl.Inpc;
using Strings = Jalvivex.ClientTerminal.Framework.Strings;

namespace Jalvivex.ClientTerminal.Part.Alerts.View
{
  [FrontendSettingsType(typeof (AlertTablesFormSettings))]
  public class AlertTablesFormSettingsBackend : WindowPresenterSettingsBackend, IAlertTablesFormSettingsBackend
  {
    public IAlertsTabControlSettingsBackend RulesGridSettings
    {
      get
      {
        return this.rulesGridSettings;
      }
      set
      {
        this.rulesGridSettings = value;
      }
    }

    public IAlertsTabControlSettingsBackend HistoryGridSettings
    {
      get
      {
        return this.historyGridSettings;
      }
      set
      {
        this.historyGridSettings = value;
      }
    }

    /// <summary>
    /// The accessors only store and return the enum. Whether a tab was chosen is tracked separately
    /// by OpenTabHasValue.
    /// </summary>
    public AlertTablesTab OpenTab
    {
      get
      {
        return this.openTab;
      }
      set
      {
        this.openTab = value;
      }
    }

    /// <summary>
    /// The flag, not the enum, records whether a tab was set, because the default value in openTab
    /// cannot be told apart from a deliberate choice.
    /// </summary>
    public bool OpenTabHasValue { get; set; }

    protected AlertTablesTab openTab;

    /// <summary>
    /// Both grid backends are created with the object. If one is later replaced through its setter
    /// by another IAlertsTabControlSettingsBackend type, the frontend skips building a proxy for
    /// it.
    /// </summary>
    protected IAlertsTabControlSettingsBackend rulesGridSettings = new AlertsTabControlSettingsBackend();
    protected IAlertsTabControlSettingsBackend historyGridSettings = new AlertsTabControlSettingsBackend();
  }

  [Castle.Core.Interceptor(typeof (InpcRollbackInterceptor))]
  public abstract class AlertTablesFormSettings : WindowPresenterSettings, IAlertTablesFormSettingsFrontend, IAlertTablesFormSettings
  {
    public AlertTablesFormSettings(AlertTablesFormSettingsBackend backend)
      : base(backend)
    {
      this.backend = backend;
      // The as-cast accepts only the concrete AlertsTabControlSettingsBackend. For null or any
      // other implementation, the matching frontend field stays null.
      AlertsTabControlSettingsBackend settingsBackend1 = backend.RulesGridSettings as AlertsTabControlSettingsBackend;
      if (settingsBackend1 != null)
      {
        this.rulesGridSettings = InpcRollbackProxyCreator.Instance.Create<AlertsTabControlSettings>(settingsBackend1);
        this.NotifyPropertyChanged<IAlertsTabControlSettingsFrontend>(() => RulesGridSettings);
      }
      AlertsTabControlSettingsBackend settingsBackend2 = backend.HistoryGridSettings as AlertsTabControlSettingsBackend;
      // The early return ends the constructor, so any step added after it would be skipped
      // whenever the history backend is not the concrete type.
      if (settingsBackend2 == null)
        return;
      this.historyGridSettings = InpcRollbackProxyCreator.Instance.Create<AlertsTabControlSettings>(settingsBackend2);
      this.NotifyPropertyChanged<IAlertsTabControlSettingsFrontend>(() => HistoryGridSettings);
    }

    public override ISettings Parent
    {
      get
      {
        return base.Parent;
      }
      set
      {
        // The type is checked before base.Parent is assigned, so a rejected value throws and
        // leaves the previous parent in place.
        if (!(value is IAlertTablesFormSettingsFrontend))
          throw new global::System.InvalidOperationException("Parent for " + this.GetType().Name + " must implement IAlertTablesFormSettingsFrontend interface.");
        base.Parent = value;
        this.parent = value as IAlertTablesFormSettingsFrontend;
        // Both grid frontends are dereferenced here. This requires that the backend held concrete
        // grid backends when this frontend was constructed.
        this.RulesGridSettings.Parent = this.parent.RulesGridSettings;
        this.HistoryGridSettings.Parent = this.parent.HistoryGridSettings;
      }
    }

    public virtual IAlertsTabControlSettingsFrontend RulesGridSettings
    {
      get
      {
        return this.rulesGridSettings;
      }
      set
      {
        this.rulesGridSettings = value;
      }
    }

    public virtual IAlertsTabControlSettingsFrontend HistoryGridSettings
    {
      get
      {
        return this.historyGridSettings;
      }
      set
      {
        this.historyGridSettings = value;
      }
    }

    /// <summary>
    /// A value is resolved in three steps: the backend's value if it was set, otherwise the
    /// parent's value, otherwise Active. Example: fresh defaults with no parent give Active. After
    /// OpenTab is set to History, every read returns History. A child whose flag is unset and whose
    /// parent holds History also returns History.
    /// </summary>
    public virtual AlertTablesTab OpenTab
    {
      get
      {
        if (this.backend.OpenTabHasValue)
          return this.backend.OpenTab;
        if (this.parent != null)
          return this.parent.OpenTab;
        return AlertTablesTab.Active;
      }
      set
      {
        // The setter always marks the value as set, so assigning Active still pins the value and
        // stops inheritance from the parent.
        this.backend.OpenTab = value;
        this.backend.OpenTabHasValue = true;
      }
    }

    private readonly AlertTablesFormSettingsBackend backend;
    private IAlertTablesFormSettingsFrontend parent;
    private IAlertsTabControlSettingsFrontend rulesGridSettings;
    private IAlertsTabControlSettingsFrontend historyGridSettings;
  }
}

namespace Jalvivex.ClientTerminal.Part.Alerts.View
{
  public class AlertTablesFormSettingsInstaller : ISettingsInstaller, ISettingsInterfaceInstaller
  {
    /// <summary>
    /// The defaults hold the persist id and a default window position. The grid backends and the
    /// open tab keep the backend's own initial values.
    /// </summary>
    public ISettings GetHardcodedDefaults(string persistId, System.Type windowType)
    {
      return SettingsWrapper.WrapBackend(new AlertTablesFormSettingsBackend()
      {
        PersistId = persistId,
        WindowSettings = WindowPositionSettingsExtensions.CreateDefault()
      });
    }

    /// <summary>
    /// AlertTablesCategoryId serves as both the group item id and the persist id, and the persist
    /// entry is captioned "Active". Open windows are listed in the group.
    /// </summary>
    public void SetUpSettingsGroup(IGroupSettingsObject settings, System.Type windowType)
    {
      settings.SetGroupName(Strings.T("Alerts")).ShowGroupItemId(AlertTablesFormPresenter.AlertTablesCategoryId, null).ShowPersistId(AlertTablesFormPresenter.AlertTablesCategoryId, null, Strings.T("Active"))
        .ShowOpenWindows(true);
    }

    /// <summary>
    /// The cast throws InvalidCastException for any other settings type. The editors are added in
    /// order: topmost, default tab, then the column editors for the rules grid and the history
    /// grid, which are bound through the column settings' Header and Visible properties.
    /// </summary>
    public void BuildSettingPane(IEditorPane editorPane, ISettings settings, System.Type windowType)
    {
      AlertTablesFormSettings casted = (AlertTablesFormSettings) settings;

      editorPane.AddBoolEditor(Strings.T("Always on top"), casted.WindowSettings, () => casted.WindowSettings.TopMost)
        .AddEnumEditor(Strings.T("Default Opened Tab"), casted, () => casted.OpenTab, null)
        .AddColumnsCollectionEditor(Strings.T("Order and Visibility of the Columns") + ": " + Strings.T("Active"), casted.RulesGridSettings.GridSettings.ColumnSettings, "Header", "Visible")
        .AddColumnsCollectionEditor(Strings.T("Order and Visibility of the Columns") + ": " + Strings.T("History"), casted.HistoryGridSettings.GridSettings.ColumnSettings, "Header", "Visible");
    }
  }
}
