/*
 * One editable row of the alert-rules grid. It either mirrors an AlertRule already in storage or
 * holds defaults for a rule still to be added. Setters raise notifications for the display
 * properties that depend on them: the formatted price, the trigger and condition text, CanSave and
 * the notification checkboxes. The price formatter's redraw event re-raises the formatted value as
 * well. ToRule turns the row back into an AlertRule and carries the id only for stored rows. A row
 * counts as stored exactly when it has an id; the parameterless constructor leaves the id null.
 */
using System;
using Castle.Core;
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Jalvivex.ClientTerminal.Framework.Formatting;
using Jalvivex.ClientTerminal.Part.Alerts.Models;
using Jalvivex.Common.Utils;
using NLog;

namespace Jalvivex.ClientTerminal.Part.Alerts.View.Rules
{
    [Interceptor(typeof(AutoNotifyPropertyChangedInterceptor))]
    public abstract class AlertRuleRow : AutoNotifyBaseClass
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// The Ticker setter passes the ticker on, so FormatPrice formats for this row's
        /// instrument.
        /// </summary>
        private readonly SizesPricesFormatter _formatter = new SizesPricesFormatter(true);
        private string _ticker;
        private Guid? _id;
        private double? _targetValue;
        private AlertNotificationType _notificationType;
        private AlertCondition _condition;
        private AlertTrigger _trigger;

        /// <summary>
        /// Id is set before UpdateFrom; a null rule throws here.
        /// </summary>
        protected AlertRuleRow(AlertRule rule)
        {
            Id = rule.Id;
            UpdateFrom(rule);
            _formatter.RedrawPricesRequired += OnFormatterRedrawPricesRequired;
        }

        protected AlertRuleRow()
        {
            _id = null; // This row represents a row to be created
            Ticker = "AAPL~US";
            Trigger = AlertTrigger.Bid;
            Condition = AlertCondition.MoreOrEquals;
            Category = AlertCategory.Blue;
            // With no target value, a new row starts with CanSave false until the user enters one.
            TargetValue = null;
            Description = null;
            NotificationType = AlertNotificationType.MessageBox | AlertNotificationType.Sound;
            _formatter.RedrawPricesRequired += OnFormatterRedrawPricesRequired;
        }

        public static AlertRuleRow CreateRowForExistingRule(AlertRule rule)
        {
            return AutoNotifyPropertyChangedProxyCreator.Instance.Create<AlertRuleRow>(rule);
        }

        public static AlertRuleRow CreateRowForNewlyCreatedRule()
        {
            return AutoNotifyPropertyChangedProxyCreator.Instance.Create<AlertRuleRow>();
        }

        /// <summary>
        /// Reading Id on a new row throws, so callers test IsExistingInStorage first, as ToRule and
        /// SaveActionTitle do.
        /// </summary>
        public Guid Id
        {
            get
            {
                if (!_id.HasValue)
                    throw new InvalidOperationException("Only rows existing in storage have ids");
                return _id.Value;
            }
            private set => _id = value;
        }

        public bool IsExistingInStorage => _id.HasValue;

        public virtual string Ticker
        {
            get => _ticker;
            set
            {
                _ticker = value;
                _formatter.Ticker = Ticker;
                RaisePropertyChanged(() => FormattableValue);
                RaisePropertyChanged(() => CanSave);
            }
        }

        public virtual AlertTrigger Trigger
        {
            get => _trigger;
            set
            {
                _trigger = value;
                RaisePropertyChanged("FormattableTrigger");
            }
        }

        public virtual AlertCondition Condition
        {
            get => _condition;
            set
            {
                _condition = value;
                RaisePropertyChanged("FormattableCondition");
            }
        }

        public virtual AlertCategory Category { get; set; }

        public virtual double? TargetValue
        {
            get => _targetValue;
            set
            {
                _targetValue = value;
                RaisePropertyChanged("FormattableValue");
                RaisePropertyChanged("CanSave");
            }
        }

        public virtual string WarningMessage { get; set; }

        public virtual string Description { get; set; }

        /// <summary>
        /// The private setter means only UpdateFrom and the two checkbox properties below change
        /// the flags.
        /// </summary>
        public AlertNotificationType NotificationType
        {
            get => _notificationType;
            private set
            {
                _notificationType = value;
                RaisePropertyChanged("CanSave");
                RaisePropertyChanged("MessageBoxEnabled");
                RaisePropertyChanged("SoundEnabled");
            }
        }

        #region Composite properties

        public FormattablePrice FormattableValue => _formatter.FormatPrice(TargetValue);

        public LocalizedString FormattableTrigger
        {
            get
            {
                switch (Trigger)
                {
                    case AlertTrigger.LastPrice:
                        return Strings.T("Last Price");
                    case AlertTrigger.Bid:
                        return Strings.T("Bid");
                    case AlertTrigger.Ask:
                        return Strings.T("Ask");
                    default:
                        // A Trigger value outside the three members throws only when this text is
                        // read, not when it is set.
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        public string FormattableCondition => DisplayNameUtils.GetEnumValueDisplayName(Condition);

        /// <summary>
        /// Copies every editable field and raises each setter's notifications, but leaves the id
        /// untouched, so the row keeps its own identity.
        /// </summary>
        public void UpdateFrom(AlertRule rule)
        {
            Ticker = rule.Ticker;
            Trigger = rule.Trigger;
            Condition = rule.Condition;
            Category = rule.Category;
            TargetValue = rule.TargetValue;
            Description = rule.Description;
            NotificationType = rule.NotificationType;
        }

        public string SaveActionTitle => Framework.Strings.ToLocalized(IsExistingInStorage ? Strings.T("Save") : Strings.T("Add"));

        /// <summary>
        /// For example, a new row with ticker "AAPL~US" and target 150 can save while at least one
        /// notification flag is on. Clearing both checkboxes makes NotificationType 0, and CanSave
        /// turns false.
        /// </summary>
        public bool CanSave =>
            !string.IsNullOrWhiteSpace(Ticker) &&
            TargetValue != null &&
            NotificationType != 0;

        public AlertRule ToRule()
        {
            // Logs and returns null instead of throwing, so callers must check the result before
            // storing it.
            if (!CanSave)
            {
                Logger.Error("Attempt to save rule that is not ready to be saved");
                return null;
            }

            // Stored rows keep their Id; a new row uses the constructor without one.
            return IsExistingInStorage ? new AlertRule(Id, Ticker, Trigger, Condition, TargetValue.Value, Category, NotificationType, Description) : new AlertRule(Ticker, Trigger, Condition, TargetValue.Value, Category, NotificationType, Description);
        }

        #endregion

        #region Notify config

        public virtual bool MessageBoxEnabled
        {
            get => NotificationType.HasFlag(AlertNotificationType.MessageBox);
            set
            {
                // Each change goes through the NotificationType setter, which refreshes CanSave
                // and both checkbox properties. For example, clearing MessageBox on
                // MessageBox|Sound leaves Sound.
                if (value)
                    NotificationType |= AlertNotificationType.MessageBox;
                else
                    NotificationType &= ~AlertNotificationType.MessageBox;
            }
        }

        public virtual bool SoundEnabled
        {
            get => NotificationType.HasFlag(AlertNotificationType.Sound);
            set
            {
                if (value)
                    NotificationType |= AlertNotificationType.Sound;
                else
                    NotificationType &= ~AlertNotificationType.Sound;
            }
        }

        #endregion

        /// <summary>
        /// The formatter asks for a redraw, so the price text is re-read from FormatPrice with its
        /// current state.
        /// </summary>
        private void OnFormatterRedrawPricesRequired(object sender, EventArgs args)
        {
            RaisePropertyChanged(() => FormattableValue);
        }
    }
}
