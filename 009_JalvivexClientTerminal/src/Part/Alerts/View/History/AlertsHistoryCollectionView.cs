/*
 * Wraps a stored alert history record as a grid row and supplies the sortable, buffering
 * collection view that shows those rows. Each TriggeredAlertRow reads its rule fields straight
 * from the record instead of copying them, so assigning a new Record raises change notifications
 * for the derived properties. Each row's price formatter is bound to the rule's ticker at
 * construction. When the formatter reports that prices must be redrawn, the row re-raises
 * FormattableValue. The collection view passes its base a one-second interval.
 */
using System;
using System.Collections.ObjectModel;
using Jalvivex.ClientTerminal.Framework;
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Jalvivex.ClientTerminal.Framework.Formatting;
using Jalvivex.ClientTerminal.Framework.Wpf;
using Jalvivex.ClientTerminal.Part.Alerts.Models;
using Jalvivex.Common.Utils;
using Castle.Core;

namespace Jalvivex.ClientTerminal.Part.Alerts.View.History
{
	[Interceptor(typeof(AutoNotifyPropertyChangedInterceptor))]
	public class TriggeredAlertRow : AutoNotifyBaseClass
	{
		/// <summary>
		/// Each row owns its formatter, so the ticker setting and the redraw event apply to this
		/// row alone.
		/// </summary>
		private readonly SizesPricesFormatter _formatter = new SizesPricesFormatter(true);

		private AlertHistoryRecord _record;

		public TriggeredAlertRow(AlertHistoryRecord record)
		{
			// Record must be set before the formatter is configured, because Ticker reads through
			// Record.AlertRule; a null record or rule throws here.
			Record = record;

			_formatter.Ticker = Ticker;
			_formatter.RedrawPricesRequired += OnFormatterRedrawPricesRequired;
		}

		public virtual AlertHistoryRecord Record
		{
			get => _record;
			// Every property below is computed from the record, so these notifications are what
			// make bound cells refresh after the record is replaced.
			set
			{
				_record = value;

				RaisePropertyChanged(nameof(Rule));
				RaisePropertyChanged(nameof(Id));
				RaisePropertyChanged(nameof(Ticker));
				RaisePropertyChanged(nameof(Trigger));
				RaisePropertyChanged(nameof(Condition));
				RaisePropertyChanged(nameof(Category));
				RaisePropertyChanged(nameof(TargetValue));
				RaisePropertyChanged(nameof(Description));
				RaisePropertyChanged(nameof(TargetValue));
				RaisePropertyChanged(nameof(Acknowledged));
			}
		}

		public AlertRule Rule => Record.AlertRule;

		public Guid Id => Rule.Id;

		public string Ticker => Rule.Ticker;

		public AlertTrigger Trigger => Rule.Trigger;

		public AlertCondition Condition => Rule.Condition;

		public AlertCategory Category => Rule.Category;

		public double TargetValue => Rule.TargetValue;

		public string Description => Rule.Description;

		public bool Acknowledged => Record.Acknowledged;

		/// <summary>
		/// Recomputed from TargetValue on each read; the formatter's redraw event is what tells
		/// bindings to read it again.
		/// </summary>
		public FormattablePrice FormattableValue => _formatter.FormatPrice(TargetValue);

		public LocalizedString FormattableTrigger
		{
			get
			{
				// Only the three listed triggers have a label; any other value throws
				// ArgumentOutOfRangeException.
				switch (Trigger)
				{
					case AlertTrigger.LastPrice:
						return Jalvivex.Common.Utils.Strings.T("Last Price");
					case AlertTrigger.Bid:
						return Jalvivex.Common.Utils.Strings.T("Bid");
					case AlertTrigger.Ask:
						return Jalvivex.Common.Utils.Strings.T("Ask");
					default:
						throw new ArgumentOutOfRangeException();
				}
			}
		}

		public string FormattableCondition => DisplayNameUtils.GetEnumValueDisplayName(Condition, null);

		private void OnFormatterRedrawPricesRequired(object sender, EventArgs args)
		{
			RaisePropertyChanged(nameof(FormattableValue)); // Notify UI that it should re-render the formattable price
		}
	}

	public class AlertsHistoryCollectionView : BufferingSortableCollectionViewBase<TriggeredAlertRow>
	{
		public AlertsHistoryCollectionView(ObservableCollection<TriggeredAlertRow> list)
			: base(list, TimeSpan.FromMilliseconds(1000))
		{

		}
	}
}
