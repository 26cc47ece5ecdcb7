/*
 * Holds one alert rule as a settings row: eight fields, each exposed through a virtual property
 * whose setter stores the value and then raises a property-change notification. Because the row
 * derives from SettingsBindingListMemberBase, a settings binding list can hold it, as the rules
 * storage settings do. AlertRuleSettingsRowExtensions converts rows to and from the AlertRule
 * model.
 */
using System;
using Jalvivex.ClientTerminal.Framework.Settings.Collection;
using Jalvivex.ClientTerminal.Part.Alerts.Models;

namespace Jalvivex.ClientTerminal.Part.Alerts.Storage.Settings
{
  public class AlertRuleSettingsRow : SettingsBindingListMemberBase, IAlertRuleSettingsRow
  {
    /// <summary>
    /// The backing fields are protected, so a subclass can read or set them directly, and a direct
    /// write raises none of the notifications the property setters raise.
    /// </summary>
    protected Guid id;
    protected string ticker;
    protected AlertTrigger trigger;
    protected AlertCondition condition;
    protected double targetValue;
    protected AlertCategory category;
    protected AlertNotificationType notificationType;
    protected string description;
    /// <summary>
    /// No setter compares old and new values, so each assignment raises a notification, even one
    /// that repeats the current value. All eight properties follow this pattern.
    /// </summary>
    public virtual Guid Id
    {
      get
      {
        return this.id;
      }
      set
      {
        this.id = value;
        // The notification comes after the field write, so a handler that reads Id sees the new
        // value.
        this.NotifyPropertyChanged<Guid>(() => Id);
      }
    }

    public virtual string Ticker
    {
      get
      {
        return this.ticker;
      }
      set
      {
        this.ticker = value;
        this.NotifyPropertyChanged<string>(() => Ticker);
      }
    }

    public virtual AlertTrigger Trigger
    {
      get
      {
        return this.trigger;
      }
      set
      {
        this.trigger = value;
        this.NotifyPropertyChanged<AlertTrigger>(() => Trigger);
      }
    }

    public virtual AlertCondition Condition
    {
      get
      {
        return this.condition;
      }
      set
      {
        this.condition = value;
        this.NotifyPropertyChanged<AlertCondition>(() => Condition);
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

    public virtual AlertCategory Category
    {
      get
      {
        return this.category;
      }
      set
      {
        this.category = value;
        this.NotifyPropertyChanged<AlertCategory>(() => Category);
      }
    }

    public virtual AlertNotificationType NotificationType
    {
      get
      {
        return this.notificationType;
      }
      set
      {
        this.notificationType = value;
        this.NotifyPropertyChanged<AlertNotificationType>(() => NotificationType);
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
  }
}
