/*
 * Defines the persisted alert-history settings in three layers. AlertHistorySettingsRow holds one
 * history record: the rule fields, with Symbol in place of Ticker, plus a Time and an Acknowledged
 * flag, and each setter raises a change notification. AlertRulesHistoryStorageSettingsBackend
 * keeps the raw list of rows and a HistoryHasValue flag. The abstract
 * AlertRulesHistoryStorageSettings frontend wraps that list in a
 * SettingsBindingListCollectionWrapper, which reads and writes the flag through the backend.
 * Assigning the frontend's Parent links its wrapped list to the parent's list.
 */
using System;
using System.Collections.Generic;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Settings.Collection;
using Jalvivex.Common.Utils;
using Jalvivex.Config.Reader.Impl.Inpc;

namespace Jalvivex.ClientTerminal.Part.Alerts.Storage.Settings
{
  public class AlertHistorySettingsRow : SettingsBindingListMemberBase, IAlertHistorySettingsRow
  {
    protected DateTime time;
    protected Guid id;
    protected string symbol;
    protected global::Jalvivex.ClientTerminal.Part.Alerts.Models.AlertTrigger trigger;
    protected global::Jalvivex.ClientTerminal.Part.Alerts.Models.AlertCondition condition;
    protected double targetValue;
    protected global::Jalvivex.ClientTerminal.Part.Alerts.Models.AlertCategory category;
    protected global::Jalvivex.ClientTerminal.Part.Alerts.Models.AlertNotificationType notificationType;
    protected string description;
    protected bool acknowledged;
    /// <summary>
    /// Time is stored exactly as given; nothing here converts between local time and UTC.
    /// </summary>
    public virtual DateTime Time
    {
      get
      {
        return this.time;
      }
      set
      {
        this.time = value;
        this.NotifyPropertyChanged<DateTime>(() => Time);
      }
    }

    public virtual Guid Id
    {
      get
      {
        return this.id;
      }
      set
      {
        this.id = value;
        this.NotifyPropertyChanged<Guid>(() => Id);
      }
    }

    public virtual string Symbol
    {
      get
      {
        return this.symbol;
      }
      set
      {
        this.symbol = value;
        this.NotifyPropertyChanged<string>(() => Symbol);
      }
    }

    public virtual global::Jalvivex.ClientTerminal.Part.Alerts.Models.AlertTrigger Trigger
    {
      get
      {
        return this.trigger;
      }
      set
      {
        this.trigger = value;
        this.NotifyPropertyChanged<global::Jalvivex.ClientTerminal.Part.Alerts.Models.AlertTrigger>(() => Trigger);
      }
    }

    public virtual global::Jalvivex.ClientTerminal.Part.Alerts.Models.AlertCondition Condition
    {
      get
      {
        return this.condition;
      }
      set
      {
        this.condition = value;
        this.NotifyPropertyChanged<global::Jalvivex.ClientTerminal.Part.Alerts.Models.AlertCondition>(() => Condition);
      }
    }

    public virtual double TargetValue
    {
      get
      {
        return this.targetValue;
      }
      set
      {
        this.targetValue = value;
        this.NotifyPropertyChanged<double>(() => TargetValue);
      }
    }

    public virtual global::Jalvivex.ClientTerminal.Part.Alerts.Models.AlertCategory Category
    {
      get
      {
        return this.category;
      }
      set
      {
        this.category = value;
        this.NotifyPropertyChanged<global::Jalvivex.ClientTerminal.Part.Alerts.Models.AlertCategory>(() => Category);
      }
    }

    public virtual global::Jalvivex.ClientTerminal.Part.Alerts.Models.AlertNotificationType NotificationType
    {
      get
      {
        return this.notificationType;
      }
      set
      {
        this.notificationType = value;
        this.NotifyPropertyChanged<global::Jalvivex.ClientTerminal.Part.Alerts.Models.AlertNotificationType>(() => NotificationType);
      }
    }

    public virtual string Description
    {
      get
      {
        return this.description;
      }
      set
      {
        this.description = value;
        this.NotifyPropertyChanged<string>(() => Description);
      }
    }

    /// <summary>
    /// Time and Acknowledged are the fields that have no counterpart in AlertRuleSettingsRow.
    /// </summary>
    public virtual bool Acknowledged
    {
      get
      {
        return this.acknowledged;
      }
      set
      {
        this.acknowledged = value;
        this.NotifyPropertyChanged<bool>(() => Acknowledged);
      }
    }
  }

  /// <summary>
  /// The attribute ties this backend to its frontend type, AlertRulesHistoryStorageSettings.
  /// </summary>
  [FrontendSettingsType(typeof (AlertRulesHistoryStorageSettings))]
  public class AlertRulesHistoryStorageSettingsBackend : AbstractSettingsBackend, IAlertRulesHistoryStorageSettingsBackend, IAlertRulesHistoryStorageSettings
  {
    /// <summary>
    /// The setter replaces the list reference. If null is assigned, a frontend built afterwards
    /// skips creating its wrapper.
    /// </summary>
    public List<AlertHistorySettingsRow> History
    {
      get
      {
        return this.history;
      }
      set
      {
        this.history = value;
      }
    }

    /// <summary>
    /// The flag stays false unless something sets it. The frontend's wrapper reads and writes it
    /// through the lambdas passed in the frontend constructor.
    /// </summary>
    public bool HistoryHasValue { get; set; }

    protected List<AlertHistorySettingsRow> history = new List<AlertHistorySettingsRow>();
  }

  /// <summary>
  /// The class is abstract and carries the InpcRollbackInterceptor, in the same way as the other
  /// settings frontends in this namespace.
  /// </summary>
  [Castle.Core.Interceptor(typeof (InpcRollbackInterceptor))]
  public abstract class AlertRulesHistoryStorageSettings : AbstractSettings, IAlertRulesHistoryStorageSettingsFrontend, IAlertRulesHistoryStorageSettings
  {
    public AlertRulesHistoryStorageSettings(AlertRulesHistoryStorageSettingsBackend backend)
      : base(backend)
    {
      this.backend = backend;
      // With a null list no wrapper is made. History then returns null, and the Parent setter
      // skips linking lists.
      if (backend.History == null)
        return;
      // The wrapper receives the backend list, a getter and a setter for HistoryHasValue, and this
      // frontend as its owner. The lambdas capture the backend, so flag changes made through the
      // wrapper land on the backend directly.
      this.history = new SettingsBindingListCollectionWrapper<AlertHistorySettingsRow>(backend.History, () => backend.HistoryHasValue, b => backend.HistoryHasValue = b, this);
    }

    public override ISettings Parent
    {
      get
      {
        return base.Parent;
      }
      set
      {
        // The type check runs before base.Parent is assigned, so a rejected value throws and
        // leaves the previous parent in place.
        if (!(value is IAlertRulesHistoryStorageSettingsFrontend))
          throw new InvalidOperationException("Parent for " + this.GetType().Name + " must implement IAlertRulesHistoryStorageSettingsFrontend interface.");
        base.Parent = value;
        this.parent = value as IAlertRulesHistoryStorageSettingsFrontend;
        // The is-check above already passed, so the as-cast cannot yield null here. The link is
        // redone on every Parent assignment.
        if (this.history != null)
          this.history.Parent = this.parent.History;
      }
    }

    public virtual ISettingsBindingList<AlertHistorySettingsRow> History
    {
      get
      {
        return this.history;
      }
    }

    private readonly AlertRulesHistoryStorageSettingsBackend backend;
    private IAlertRulesHistoryStorageSettingsFrontend parent;
    private SettingsBindingListCollectionWrapper<AlertHistorySettingsRow> history;
  }
}
