/*
 * Runs the alert rules grid. It keeps one row per stored rule plus unsaved new rows, and turns
 * user commands and provider events into grid and storage changes. Calls go through two resolvers
 * built by ContextResolutionUtil with the UI dispatcher: the Ui interface handles grid and
 * selection changes, and the Bg interface handles storage, providers and settings. A save writes
 * to storage, and the rule then comes back into the grid through AddOrUpdateRuleInGrid when a
 * provider event fires. InitialLoad must run before the commands or Dispose, because it sets the
 * storage and providers they use.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;
using Jalvivex.ClientTerminal.Framework;
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Jalvivex.ClientTerminal.Framework.Filter;
using Jalvivex.ClientTerminal.Framework.Threading;
using Jalvivex.ClientTerminal.Framework.Threading.Resolution;
using Jalvivex.ClientTerminal.Framework.Wpf.Commands;
using Jalvivex.ClientTerminal.Part.Alerts.Models;
using Jalvivex.ClientTerminal.Part.Alerts.Service;
using Jalvivex.ClientTerminal.Part.Alerts.Storage;
using Jalvivex.Common.Utils;
using Castle.Core;
using NLog;

namespace Jalvivex.ClientTerminal.Part.Alerts.View.Rules
{
	[Interceptor(typeof(AutoNotifyPropertyChangedInterceptor))]
	public abstract class AlertRulesControlWpfViewModel
						: ThrottlingFilterableControlViewModel<AlertRuleRow>,
						  IAlertRulesControlWpfViewModelUi,
						  IAlertRulesControlWpfViewModelBg
	{
		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

		/// <summary>
		/// These static lists are shared by all instances and exposed through AvailableCategories,
		/// AvailableTriggers and AvailableConditions.
		/// </summary>
		private static readonly ObservableCollection<AlertCategory> AllAvailableCategories =
			new ObservableCollection<AlertCategory>(EnumUtils.AllExceptDefault<AlertCategory>());
		private static readonly IList AllAvailableTriggers = EnumUtils.AllExceptDefault<AlertTrigger>().ToList();
		private static readonly IList AllAvailableConditions = EnumUtils.AllExceptDefault<AlertCondition>().ToList();

		private readonly IAlertRulesControlWpfViewModelUi _uiResolver;
		private readonly IAlertRulesControlWpfViewModelBg _backgroundResolver;
		private readonly IDisposable _contextResolverHandle;

		/// <summary>
		/// Holds only rows whose IsExistingInStorage is true, keyed by rule id; unsaved rows live
		/// only in Rules. An id missing here is treated as not yet shown by AddOrUpdateRuleInGrid,
		/// and the count here drives IsEmpty.
		/// </summary>
		private readonly ConcurrentDictionary<Guid, AlertRuleRow> _rowsForExistingInStorageRules =
			new ConcurrentDictionary<Guid, AlertRuleRow>();

		private readonly AlertRulesCollectionView _rulesCollectionView;

		private IAlertsTabControlSettingsFrontend _settings;

		private IAlertRulesStorage _rulesStorage;
		private IAlertRulesProvider _rulesProvider;
		private IAlertEventsProvider _eventsProvider;

		private AlertRuleRow _selectedRuleRow;
		/// <summary>
		/// Holds the id of a rule to select once its row appears; it is cleared by any assignment
		/// to SelectedRuleRow.
		/// </summary>
		private Guid? _expectedRuleId;

		protected AlertRulesControlWpfViewModel(
			IContextCheckingInterceptor uiContextChecker,
			IContextCheckingInterceptor backgroundContextChecker,
			IDispatcherProvider uiDispatcher)
		{
			// Produces the two resolvers that every cross-context call in this class goes through;
			// the returned handle is released in Dispose.
			_contextResolverHandle =
				ContextResolutionUtil.SetupContextResolution<
					AlertRulesControlWpfViewModel,
					IAlertRulesControlWpfViewModelUi,
					IAlertRulesControlWpfViewModelBg>(
					uiDispatcher, this, uiContextChecker, backgroundContextChecker, out _uiResolver, out _backgroundResolver);

			// The new row is not stored; it only enters Rules and becomes selected until
			// SaveRuleCommand writes it to storage.
			CreateRuleCommand = new SimpleDelegateCommand(
				(s, p) =>
					{
						_uiResolver.AddRuleToGrid(AlertRuleRow.CreateRowForNewlyCreatedRule());
					});
			SaveRuleCommand = new SimpleDelegateCommand(
				(s, p) =>
					{
						// Only storage is written here; the grid catches up when a provider event
						// brings the rule back.
						_backgroundResolver.SaveRule(SelectedRuleRow);
					});
			DeleteRuleCommand = new SimpleDelegateCommand(
				(s, p) =>
					{
						_backgroundResolver.RemoveRule(SelectedRuleRow);
					});
			// Delete-all takes two steps: this only sets IsDeleteAllRulesRequested, then
			// ConfirmDeleteAllRulesCommand clears storage or RevokeDeleteAllRulesCommand resets
			// the flag.
			RequestDeleteAllRulesCommand = new SimpleDelegateCommand(
				(s, p) =>
					{
						_uiResolver.SetRequestDeleteAllRules(true);
					});
			ConfirmDeleteAllRulesCommand = new SimpleDelegateCommand(
				(s, p) =>
					{
						_backgroundResolver.ClearAll();
					});
			RevokeDeleteAllRulesCommand = new SimpleDelegateCommand(
				(s, p) =>
					{
						_uiResolver.SetRequestDeleteAllRules(false);
					});
			// Unselecting runs CancelRow through the SelectedRuleRow setter: an unsaved row is
			// removed and a stored row is reloaded from the provider.
			CancelRuleChangeCommand = new SimpleDelegateCommand(
				(s, p) =>
					{
						_uiResolver.UnselectRule(SelectedRuleRow);
					});

			Rules = new ObservableCollection<AlertRuleRow>();
			// IsEmpty and ExistingInStorageRulesCount are computed values, so every change to
			// Rules re-raises them.
			Rules.CollectionChanged += OnGridRowsCollectionChanged;

			_rulesCollectionView = new AlertRulesCollectionView(Rules);
		}

		/// <summary>
		/// The class is abstract, so instances come only from ContextCheckingProxyCreator, which
		/// receives the UI dispatcher.
		/// </summary>
		public static AlertRulesControlWpfViewModel Create(IDispatcherProvider uiDispatcher)
		{
			return
				ContextCheckingProxyCreator.Instance.Create<AlertRulesControlWpfViewModel,
					IAlertRulesControlWpfViewModelUi, IAlertRulesControlWpfViewModelBg>(uiDispatcher);
		}

		public override void Dispose()
		{
			// The providers outlive the window; left subscribed they would keep this view model and
			// call into the closed window's dispatcher on every rule event.
			_eventsProvider.AlertSubscriptionFailed -= OnAlertSubscriptionFailed;
			_eventsProvider.AlertSubscriptionSucceeded -= OnAlertSubscriptionSucceeded;
			_rulesProvider.AlertRuleAdded -= OnRulesProviderRuleAdded;
			_rulesProvider.AlertRuleChanged -= OnRulesProviderRuleChanged;
			_rulesProvider.AlertRuleRemoved -= OnRulesProviderRuleRemoved;
			_rulesCollectionView.Dispose();
			// Released after the handlers that call through the resolvers are removed.
			_contextResolverHandle.Dispose();

			base.Dispose();
		}

		/// <summary>
		/// Can be called again with new providers, because old subscriptions are removed before new
		/// ones are added, so no handler is attached twice. Existing rules then load through
		/// AddOrUpdateRuleInGrid, which updates rows already present instead of duplicating them.
		/// </summary>
		public void InitialLoad(IAlertRulesStorage rulesStorage, IAlertRulesProvider rulesProvider, IAlertEventsProvider eventsProvider)
		{
			_rulesStorage = rulesStorage;

			if (_eventsProvider != null)
			{
				_eventsProvider.AlertSubscriptionFailed -= OnAlertSubscriptionFailed;
				_eventsProvider.AlertSubscriptionSucceeded -= OnAlertSubscriptionSucceeded;
			}

			_eventsProvider = eventsProvider;
			_eventsProvider.AlertSubscriptionFailed += OnAlertSubscriptionFailed;
			_eventsProvider.AlertSubscriptionSucceeded += OnAlertSubscriptionSucceeded;

			if (_rulesProvider != null)
			{
				_rulesProvider.AlertRuleAdded -= OnRulesProviderRuleAdded;
				_rulesProvider.AlertRuleChanged -= OnRulesProviderRuleChanged;
				_rulesProvider.AlertRuleRemoved -= OnRulesProviderRuleRemoved;
			}

			_rulesProvider = rulesProvider;
			_rulesProvider.AlertRuleAdded += OnRulesProviderRuleAdded;
			_rulesProvider.AlertRuleChanged += OnRulesProviderRuleChanged;
			_rulesProvider.AlertRuleRemoved += OnRulesProviderRuleRemoved;

			_backgroundResolver.LoadExistingRules();
		}

		/// <summary>
		/// The added and changed events share one path because AddOrUpdateRuleInGrid decides by id
		/// whether a row exists; passing null leaves the row's warning as it is.
		/// </summary>
		private void OnRulesProviderRuleAdded(AlertRule rule)
		{
			_uiResolver.AddOrUpdateRuleInGrid(rule, null);
		}

		private void OnRulesProviderRuleChanged(AlertRule rule)
		{
			_uiResolver.AddOrUpdateRuleInGrid(rule, null);
		}

		private void OnRulesProviderRuleRemoved(AlertRule rule)
		{
			_uiResolver.RemoveRuleFromGrid(rule.Id);
		}

		/// <summary>
		/// Passing true sets the data-subscription warning and the success handler's false clears
		/// it; either handler creates the row if it is not shown yet.
		/// </summary>
		private void OnAlertSubscriptionFailed(object sender, AlertEventArgs args)
		{
			_uiResolver.AddOrUpdateRuleInGrid(args.AlertRule, true);
		}

		private void OnAlertSubscriptionSucceeded(object sender, AlertEventArgs args)
		{
			_uiResolver.AddOrUpdateRuleInGrid(args.AlertRule, false);
		}

		private void OnGridRowsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			RaisePropertyChanged(nameof(IsEmpty));
			RaisePropertyChanged(nameof(ExistingInStorageRulesCount));
		}

		public ObservableCollection<AlertRuleRow> Rules { get; }


		public virtual bool IsDeleteAllRulesRequested { get; protected set; }

		/// <summary>
		/// False when nothing is selected and when a stored row is selected, because the lifted
		/// comparison of null with false yields false.
		/// </summary>
		public bool IsNewlyCreatedRowSelected => SelectedRuleRow?.IsExistingInStorage == false;

		public virtual Guid? ExpectedRuleId
		{
			get { return _expectedRuleId; }
			// If the row is missing, the id waits: when rule X arrives later,
			// AddOrUpdateRuleInGrid sees row.Id == X and selects it, and that selection clears the
			// field.
			set
			{
				_expectedRuleId = value;
				if (value != null)
				{
					var existingRow = Rules.FirstOrDefault(r => r.Id == value.Value);

					if (existingRow != null)
					{
						SelectedRuleRow = existingRow;
					}
				}
			}
		}

		public virtual AlertRuleRow SelectedRuleRow
		{
			get { return _selectedRuleRow; }
			set
			{
				// Any explicit selection drops a pending ExpectedRuleId, so a rule that arrives
				// late can't take over the selection.
				ExpectedRuleId = null;

				var prev = _selectedRuleRow;
				_selectedRuleRow = value;
				RaisePropertyChanged(nameof(IsNewlyCreatedRowSelected));

				// Leaving a row discards its edits. An unsaved row is removed. A stored row is
				// reloaded only if it is still in the dictionary, so a row already removed from
				// the grid is left alone.
				if (prev != null && (!ReferenceEquals(prev, value)))
				{
					if (!prev.IsExistingInStorage || _rowsForExistingInStorageRules.ContainsKey(prev.Id))
					{
						// Cancel the edit of the row
						CancelRow(prev);
					}
				}
			}
		}

		public IAlertsTabControlSettingsFrontend Settings => _settings;

		public ICommand CreateRuleCommand { get; }

		public ICommand CancelRuleChangeCommand { get; }

		public ICommand SaveRuleCommand { get; }

		public ICommand DeleteRuleCommand { get; }

		public ICommand RequestDeleteAllRulesCommand { get; }

		public ICommand ConfirmDeleteAllRulesCommand { get; }

		public ICommand RevokeDeleteAllRulesCommand { get; }


		/// <summary>
		/// Reached only through _backgroundResolver, from ApplySettings.
		/// </summary>
		void IAlertRulesControlWpfViewModelBg.ApplySettingsImpl(IAlertsTabControlSettingsFrontend newSettings)
		{
			_settings = newSettings;
			RaisePropertyChanged(nameof(Settings));
		}

		public void ApplySettings(IAlertsTabControlSettingsFrontend newsettings)
		{
			_backgroundResolver.ApplySettingsImpl(newsettings);
		}

		/// <summary>
		/// Counts stored rules only, so a grid holding just an unsaved row still reports empty.
		/// </summary>
		public bool IsEmpty => ExistingInStorageRulesCount == 0;

		public int ExistingInStorageRulesCount => _rowsForExistingInStorageRules.Count;

		void IAlertRulesControlWpfViewModelUi.AddRuleToGrid(AlertRuleRow row)
		{
			if (row.IsExistingInStorage)
			{
				// Recorded before Rules.Add, so the count raised on CollectionChanged already
				// includes this row.
				_rowsForExistingInStorageRules[row.Id] = row;
			}

			// Captured before unselecting, because unselecting changes IsNewlyCreatedRowSelected.
			// Unselecting a selected unsaved row removes it, which is how a saved new row gives
			// way to its stored copy.
			var shouldUnselectAfterAdd = IsNewlyCreatedRowSelected;
			if (shouldUnselectAfterAdd)
			{
				_uiResolver.UnselectRule(SelectedRuleRow);
			}

			Rules.Add(row);

			if (row.IsExistingInStorage)
			{
				if (shouldUnselectAfterAdd && (SelectedRuleRow != null))
				{
					// Some other rule was selected while we were saving the changes
					_uiResolver.UnselectRule(SelectedRuleRow);
				}
			}
			else
			{
				// A new unsaved row is selected at once, so moving away from it later removes it
				// through CancelRow.
				SelectedRuleRow = row;
			}
		}

		void IAlertRulesControlWpfViewModelUi.RemoveRuleFromGrid(Guid ruleId)
		{
			// Removed from the dictionary before Rules, so the count raised on CollectionChanged
			// is already lower. Unsaved rows are never in the dictionary and go through
			// RemoveNewlyCreatedRowFromGrid instead.
			if (!_rowsForExistingInStorageRules.TryRemove(ruleId, out AlertRuleRow row))
			{
				Logger.Error("Inconsistent state of rows in view and rows in model");
				return;
			}

			Rules.Remove(row);

		}

		/// <summary>
		/// Only for rows never stored; a stored row passed here is logged and left in place.
		/// </summary>
		void IAlertRulesControlWpfViewModelUi.RemoveNewlyCreatedRowFromGrid(AlertRuleRow newlyCreatedRow)
		{
			if (newlyCreatedRow.IsExistingInStorage)
			{
				Logger.Error("Inconsistent state of rows in view and rows in model");
				return;
			}

			Rules.Remove(newlyCreatedRow);
		}

		/// <summary>
		/// Each rule is sent to the grid one at a time, with null so the warning state is kept.
		/// </summary>
		void IAlertRulesControlWpfViewModelBg.LoadExistingRules()
		{
			foreach (var rule in _rulesProvider.GetAllAlertRules())
			{
				_uiResolver.AddOrUpdateRuleInGrid(rule, null);
			}
		}

		/// <summary>
		/// Unknown ids get a new row. Known ids are updated in place on the same row object, so a
		/// reference-based selection stays. When subscriptionFailed is null the warning is
		/// unchanged; true or false sets or clears it.
		/// </summary>
		void IAlertRulesControlWpfViewModelUi.AddOrUpdateRuleInGrid(AlertRule rule, bool? subscriptionFailed)
		{
			_rowsForExistingInStorageRules.TryGetValue(rule.Id, out AlertRuleRow row);

			if (row == null)
			{
				row = AlertRuleRow.CreateRowForExistingRule(rule);
				_uiResolver.AddRuleToGrid(row);

				// Completes a pending ExpectedRuleId selection.
				if (row.Id == ExpectedRuleId)
				{
					SelectedRuleRow = row;
				}
			}
			else
			{
				row.UpdateFrom(rule);
			}

			if (subscriptionFailed != null)
			{
				RefreshRuleSubscriptionState(row, subscriptionFailed.Value);
			}
		}

		private void RefreshRuleSubscriptionState(AlertRuleRow row, bool subscriptionFailed)
		{
			if (subscriptionFailed)
			{
				row.WarningMessage =
					Jalvivex.Common.Utils.Strings.T("Alert does not work, because you have reached the data subscription limit").ToLocalized();
				return;
			}

			row.WarningMessage = null;
		}

		private void CancelRow(AlertRuleRow row)
		{
			if (row.IsExistingInStorage)
			{
				_backgroundResolver.CancelChanges(row.Id);
			}
			else
			{
				_uiResolver.RemoveNewlyCreatedRowFromGrid(row);
			}
		}

		public AlertRulesCollectionView RulesView => _rulesCollectionView;

		public ObservableCollection<AlertCategory> AvailableCategories => AllAvailableCategories;

		public IList AvailableTriggers => AllAvailableTriggers;

		public IList AvailableConditions => AllAvailableConditions;

		void IAlertRulesControlWpfViewModelUi.UnselectRule(AlertRuleRow ruleRow)
		{
			if (SelectedRuleRow != null && ReferenceEquals(SelectedRuleRow, ruleRow))
				SelectedRuleRow = null;
		}

		void IAlertRulesControlWpfViewModelUi.SetRequestDeleteAllRules(bool isRequested)
		{
			IsDeleteAllRulesRequested = isRequested;
		}

		void IAlertRulesControlWpfViewModelBg.SaveRule(AlertRuleRow ruleRow)
		{
			// A null result aborts the save without a message.
			var rule = ruleRow.ToRule();

			if (rule == null)
			{
				return;
			}

			if (ruleRow.IsExistingInStorage)
			{
				_rulesStorage.UpdateRule(rule);
				// Unselecting a stored row runs CancelRow, which reloads it from the provider, so
				// the grid shows what storage now holds.
				_uiResolver.UnselectRule(ruleRow);
			}
			else
			{
				// The unsaved row stays selected. When the stored rule comes back through
				// AddOrUpdateRuleInGrid, AddRuleToGrid unselects and drops it.
				_rulesStorage.AddRule(rule);
			}
		}

		void IAlertRulesControlWpfViewModelBg.RemoveRule(AlertRuleRow ruleRow)
		{
			// Unsaved rows can't be deleted from storage; they leave the grid only by being
			// unselected.
			if (!ruleRow.IsExistingInStorage)
			{
				Logger.Error("Newly created rule is not saved in storage, so can't be removed out of there");
				return;
			}

			_rulesStorage.RemoveRule(ruleRow.Id);
		}

		void IAlertRulesControlWpfViewModelBg.ClearAll()
		{
			_rulesStorage.ClearAll();
			// The confirmation flag is reset only after storage has been cleared.
			_uiResolver.SetRequestDeleteAllRules(false);
		}

		void IAlertRulesControlWpfViewModelBg.CancelChanges(Guid ruleId)
		{
			// Reverts a stored row by re-reading its rule and passing it through
			// AddOrUpdateRuleInGrid, where UpdateFrom overwrites the edited values; a rule deleted
			// in the meantime is only logged.
			var rule = _rulesProvider.FindAlertRule(ruleId);
			if (rule == null)
			{
				Logger.Info("Requested cancelling of rule that was removed before");
				return;
			}

			_uiResolver.AddOrUpdateRuleInGrid(rule, null);
		}
	}
}
