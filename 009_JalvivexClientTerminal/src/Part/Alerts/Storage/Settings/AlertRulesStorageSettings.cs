/*
 * Defines the persisted alert-rule settings as a backend and a frontend. The backend holds a list
 * of AlertRuleSettingsRow and a RulesHasValue flag. The abstract frontend wraps that list in a
 * SettingsBindingListCollectionWrapper bound to the flag. The code mirrors
 * AlertRulesHistoryStorageSettings, with rule rows in place of history rows: the constructor skips
 * the wrapper when the list is null, and the Parent setter rejects a parent of the wrong frontend
 * type before linking the wrapped list to the parent's Rules.
 */
using System;
using System.Collections.Generic;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Settings.Collection;
using Jalvivex.Common.Utils;
using Jalvivex.Config.Reader.Impl.Inpc;

namespace Jalvivex.ClientTerminal.Part.Alerts.Storage.Settings
{
  [FrontendSettingsType(typeof (AlertRulesStorageSettings))]
  public class AlertRulesStorageSettingsBackend : AbstractSettingsBackend, IAlertRulesStorageSettingsBackend, IAlertRulesStorageSettings
  {
    public List<AlertRuleSettingsRow> Rules
    {
      get
      {
        return this.rules;
      }
      set
      {
        this.rules = value;
      }
    }

    public bool RulesHasValue { get; set; }

    protected List<AlertRuleSettingsRow> rules = new List<AlertRuleSettingsRow>();
  }

  [Castle.Core.Interceptor(typeof (InpcRollbackInterceptor))]
  public abstract class AlertRulesStorageSettings : AbstractSettings, IAlertRulesStorageSettingsFrontend, IAlertRulesStorageSettings
  {
    public AlertRulesStorageSettings(AlertRulesStorageSettingsBackend backend)
      : base(backend)
    {
      this.backend = backend;
      // A null Rules list leaves the Rules property null, and later Parent assignments then skip
      // the list link.
      if (backend.Rules == null)
        return;
      this.rules = new SettingsBindingListCollectionWrapper<AlertRuleSettingsRow>(backend.Rules, () => backend.RulesHasValue, b => backend.RulesHasValue = b, this);
    }

    public override ISettings Parent
    {
      get
      {
        return base.Parent;
      }
      set
      {
        // The throw happens before base.Parent is touched, so a bad value changes nothing.
        if (!(value is IAlertRulesStorageSettingsFrontend))
          throw new InvalidOperationException("Parent for " + this.GetType().Name + " must implement IAlertRulesStorageSettingsFrontend interface.");
        base.Parent = value;
        this.parent = value as IAlertRulesStorageSettingsFrontend;
        if (this.rules != null)
          this.rules.Parent = this.parent.Rules;
      }
    }

    public virtual ISettingsBindingList<AlertRuleSettingsRow> Rules
    {
      get
      {
        return this.rules;
      }
    }

    private readonly AlertRulesStorageSettingsBackend backend;
    private IAlertRulesStorageSettingsFrontend parent;
    private SettingsBindingListCollectionWrapper<AlertRuleSettingsRow> rules;
  }
}
