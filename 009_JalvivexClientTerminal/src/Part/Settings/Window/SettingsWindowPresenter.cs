/*
 * Builds and runs a settings window that lists one tree group per settings-aware window type and
 * lets the user edit each one's settings. The constructor scans every loaded assembly for concrete
 * ISettingsAware types that carry an installer attribute and pass the restriction manager. It
 * wraps each in a WindowGroup filled by its installer and adds a GroupViewModel for it to the
 * pane's tree. Selecting a tree node loads that node's settings, takes a one-time snapshot and
 * lets the node's installer build editors. Revert restores the current node from its snapshot,
 * Cancel restores every node opened in this window, and OK only closes. The preset installer adds
 * two menu entries that open this presenter, one of them pre-selecting the "Hotkeys" group.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using Jalvivex.ClientTerminal.Framework.Factory;
using Jalvivex.ClientTerminal.Framework.Hotkeys;
using Jalvivex.ClientTerminal.Framework.Manager;
using Jalvivex.ClientTerminal.Framework.Menu;
using Jalvivex.ClientTerminal.Framework.Menu.Preset;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Settings.Applier;
using Jalvivex.ClientTerminal.Framework.Wpf.App;
using Jalvivex.ClientTerminal.Part.Settings.Window.Models;
using Jalvivex.ClientTerminal.Part.Settings.Window.ViewModels;
using Castle.Core.Internal;
using NLog;

namespace Jalvivex.ClientTerminal.Part.Settings.Window
{
	[MenuWindow(
		AllowCreation = false,
		GroupCaption = "T(Sett_ings)",
		MenuName = "T(_Windows)",
		MenuPosition = 3,
		GroupPosition = 999,
		ShowCreated = false,
		ForceSeprator = true,
		PresetInstaller = typeof(SettingsWindowPresetInstaller),
		AutomationId = "SettingsMenuItem",
		IsSettings = true
		)]
	[SettingsInstallerType(typeof(SettingsFormSettingsInstaller))]
	public class SettingsWindowPresenter : ManagedPresenterBase, IMenuWindow, ISettingsWindowObserver, ISettingsAwareWindow<SettingsFormSettings>
	{
		/// <summary>
		/// Both keys are read in the constructor and in ApplyParameters: the group key is matched
		/// against a group's PersistId and the item key against an item window's PersistId.
		/// </summary>
		public const string SelectedGroupCategoryIdParameterKey = "SelectedGroupCategoryId";
		public const string SelectedPersistIdParameterKey = "SelectedItemPersistId";

		public const string SettingsWindowPersistId = "SettingsWindow";
		/// <summary>
		/// Each item opened since the window was created, held once however often it is reopened;
		/// Cancel reverts every one of them.
		/// </summary>
		private readonly HashSet<IWindowSettingsItem> everOpenedItems = new HashSet<IWindowSettingsItem>();
		private readonly SimpleSettingsApplier<SettingsFormSettings> settingsApplier;
		private readonly ISettingsWindowView view;
		private readonly ISettingsManager manager;
		/// <summary>
		/// The item whose editors are in the pane, which is the one Revert acts on; null after
		/// ResetEditors.
		/// </summary>
		private IWindowSettingsItem currentSettingItem;
		/// <summary>
		/// The item view model whose ReloadRequired is currently subscribed; it is unsubscribed on
		/// the next selection and on destroy, so at most one item is subscribed at a time.
		/// </summary>
		private ItemViewModel previousItem;

		private readonly List<WindowGroup> windowGroups = new List<WindowGroup>();
		private static readonly Logger logger = LogManager.GetCurrentClassLogger();

		public SettingsWindowPresenter(ISettingsWindowView view, ISettingsManager manager,
			IWindowSettingsManager windowSettingsManager, IHotkeyManager hotkeyManager,
			ISettingsInterfaceInstallerProvider interfaceInstallerProvider,
			Framework.Manager.Restrictions.IWindowRestrictionManager windowRestrictionManager,
			Dictionary<string, object> parameters = null)
			: base(view, parameters, hotkeyManager)
		{
			this.view = view;
			this.manager = manager;

			// Form settings changes reach the view through ApplySettings; the old settings are
			// ignored.
			settingsApplier = new SimpleSettingsApplier<SettingsFormSettings>(ApplySettings);
			view.Attach(this);

			var selectedGroupCategoryId = GetParameter(SelectedGroupCategoryIdParameterKey, (string)null);
			var selectedPersistId = GetParameter(SelectedPersistIdParameterKey, (string)null);

			TreeViewItemBase selectedItem = null;
			TreeViewItemBase selectedGroup = null;
			var settingsWindowInterface = typeof(ISettingsAware);
			var installerTypeAttributeType = typeof(SettingsInterfaceInstallerTypeAttribute);

			foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				if (assembly.IsDynamic)
					continue;

				Type[] types;
				// If any type in an assembly fails to load, every loader exception is logged as
				// fatal and the exception is rethrown, so construction fails.
				try { types = assembly.GetTypes(); }
				catch (ReflectionTypeLoadException ex)
				{
					foreach (var exception in ex.LoaderExceptions)
						logger.Fatal(exception);
					throw;
				}

				foreach (var windowType in types)
				{
					var windowTypeName = windowType.AssemblyQualifiedName;
					// Skips types that are not ISettingsAware, are abstract, or have no
					// assembly-qualified name.
					if (!settingsWindowInterface.IsAssignableFrom(windowType) || windowTypeName == null || windowType.IsAbstract)
						continue;
					// Inherited attributes count, and only the first one found is used.
					var installerTypeAttributes = windowType.GetCustomAttributes(installerTypeAttributeType, true);
					if (installerTypeAttributes.Length == 0 || !windowRestrictionManager.IsAvailable(windowType))
						continue;
					var installerTypeAttribute = installerTypeAttributes[0] as SettingsInterfaceInstallerTypeAttribute;
					if (installerTypeAttribute == null)
						continue;
					var installerType = installerTypeAttribute.InstallerType;

					var windowGroup = new WindowGroup(windowSettingsManager, windowType);
					windowGroups.Add(windowGroup);

					// The installer is resolved by its type; a null result throws, and by then the
					// group has already been added to windowGroups.
					var installer = interfaceInstallerProvider.Get(installerType);
					if (installer == null)
						throw new InvalidOperationException("Every settings aware window should have " +
							"SettingsInterfaceInstallerTypeAttribute with ISettingsInterfaceInstaller.");
					windowGroup.InterfaceInstaller = installer;
					installer.SetUpSettingsGroup(windowGroup, windowType);

					// The pane is passed as the dispatcher object the group view model uses to
					// move collection changes onto the UI thread.
					var groupViewModel = Framework.AutoNotify.AutoNotifyPropertyChangedProxyCreator.Instance.Create<GroupViewModel>(windowGroup, view.WindowPane);
					view.WindowPane.TreeViewModel.AddGroup(groupViewModel);

					// Runs for every group, so if several groups match the requested category id,
					// the last one becomes selectedGroup.
					FindSelection(groupViewModel, selectedGroupCategoryId, selectedPersistId, ref selectedGroup, ref selectedItem);
				}
			}

			// The initial selection is applied only after all groups are in the tree; without a
			// matching group nothing is selected.
			if (selectedGroup != null)
				SelectItem(selectedGroup, selectedItem);

			view.WindowPane.TreeViewSelected += OnWindowPaneTreeViewSelected;
			view.WindowPane.RevertClicked += OnWindowPaneRevertClicked;
			view.WindowPane.OkClicked += OnWindowPaneOkClicked;
			view.WindowPane.CancelClicked += OnWindowPaneCancelClicked;
		}

		/// <summary>
		/// With no item, the group itself is selected; otherwise the group is expanded first so the
		/// selected item is visible.
		/// </summary>
		private static void SelectItem(TreeViewItemBase selectedGroup, TreeViewItemBase selectedItem)
		{
			if (selectedItem == null)
			{
				selectedGroup.IsSelected = true;
				return;
			}
			selectedGroup.IsExpanded = true;
			selectedItem.IsSelected = true;
		}

		/// <summary>
		/// A null category id never matches. On a match, selectedItem becomes the first item whose
		/// window PersistId equals selectedPersistId, and true is returned even when no item
		/// matched, leaving selectedItem as it was passed in.
		/// </summary>
		private static bool FindSelection(GroupViewModel groupViewModel,
			string selectedGroupCategoryId, string selectedPersistId,
			ref TreeViewItemBase selectedGroup, ref TreeViewItemBase selectedItem)
		{
			if (selectedGroupCategoryId != null && groupViewModel.Group.PersistId == selectedGroupCategoryId)
			{
				selectedGroup = groupViewModel;
				if (selectedPersistId != null)
					foreach (var item in groupViewModel.Items)
						if (item.Window.PersistId == selectedPersistId)
						{
							selectedItem = item;
							break;
						}
				return true;
			}
			return false;
		}

		private void ApplySettings(SettingsFormSettings oldSettings, SettingsFormSettings newSettings)
		{
			view.ApplySettings(newSettings);
		}

		/// <summary>
		/// Without a category id the base class handles the parameters. Otherwise the first group
		/// that matches is used, and false is returned when none does.
		/// </summary>
		public override bool ApplyParameters(Dictionary<string, object> parameters)
		{
			var selectedGroupCategoryId = GetParameter<string>(SelectedGroupCategoryIdParameterKey, null, parameters);
			var selectedPersistId = GetParameter<string>(SelectedPersistIdParameterKey, null, parameters);
			if (selectedGroupCategoryId == null)
				return base.ApplyParameters(parameters);

			var windowPaneTreeViewModel = view.WindowPane.TreeViewModel;
			TreeViewItemBase selectedGroup = null;
			TreeViewItemBase selectedItem = null;
			foreach (var group in windowPaneTreeViewModel.Groups)
			{
				if (FindSelection(group, selectedGroupCategoryId, selectedPersistId, ref selectedGroup, ref selectedItem))
				{
					break;
				}
			}

			if (selectedGroup == null)
				return false;

			// The selection is queued through BeginInvoke instead of being set here, and the
			// lambda captures the group and item that were found.
			BeginInvoke(new Action(() => SelectItem(selectedGroup, selectedItem)));

			return true;
		}

		/// <summary>
		/// Disposes every group, drops the remaining ReloadRequired subscription and clears the
		/// editors before the base cleanup.
		/// </summary>
		protected override void HandleViewDestroyed()
		{
			foreach (var windowGroup in windowGroups)
				windowGroup.Dispose();
			if (previousItem != null)
				previousItem.ReloadRequired -= OnItemModelReloadRequired;
			view.WindowPane.EditorPane.Clear();
			base.HandleViewDestroyed();
		}

		/// <summary>
		/// The editors write to the settings as they go, so OK keeps what they wrote and closes.
		/// </summary>
		private void OnWindowPaneOkClicked()
		{
			view.Close();
		}

		/// <summary>
		/// Restores every page opened in this window, not only the current one, before closing.
		/// </summary>
		private void OnWindowPaneCancelClicked()
		{
			foreach (var item in everOpenedItems)
				RevertWindowItemSettings(item);
			view.Close();
		}

		private void OnWindowPaneRevertClicked()
		{
			if (currentSettingItem == null)
				return;
			RevertWindowItemSettings(currentSettingItem);
		}

		/// <summary>
		/// OpenWindowSettings sets both Settings and the snapshot before an item is added to
		/// everOpenedItems or made current, so items that reach this method by those paths have
		/// both.
		/// </summary>
		private void RevertWindowItemSettings(IWindowSettingsItem item)
		{
			if (item.Settings == null || item.InitialSettingsSnapshot == null)
				throw new InvalidOperationException(
					"Opened page should have the Settings object as well as the backend's initial snapshot");
			item.InitialSettingsSnapshot.Apply(item.Settings);
		}

		/// <summary>
		/// Settings are loaded once per item, by window type, category id and persist id, and the
		/// snapshot is taken only at the first opening. For example, if item A is opened, edited,
		/// then B is opened and A again, A reuses its edited Settings object and Revert still
		/// returns it to its first-opened state.
		/// </summary>
		private void OpenWindowSettings(IWindowSettingsItem item)
		{
			if (item.Settings == null)
				item.Settings = manager.GetSettings(item.WindowType, item.CategoryId, item.PersistId);
			if (item.InitialSettingsSnapshot == null)
				item.InitialSettingsSnapshot = SettingsSnapshot.Get(item.Settings);
			if (!everOpenedItems.Contains(item))
				everOpenedItems.Add(item);

			// The pane is cleared before the installer builds the editors for this item's
			// settings, so editors from the previous item do not remain.
			view.WindowPane.EditorPane.Clear();
			item.InterfaceInstaller.BuildSettingPane(view.WindowPane.EditorPane, item.Settings, item.WindowType);
			currentSettingItem = item;
		}

		private void ResetEditors()
		{
			view.WindowPane.EditorPane.Clear();
			view.WindowPane.SetBreadcrumbs(null);
			currentSettingItem = null;
			previousItem = null;
		}

		/// <summary>
		/// A group with a PersistId has its own settings and is opened like an item. A group
		/// without one is only a container: if it has items and was not collapsed within the last
		/// 200 ms, it expands and selects its first item, so a group that was just collapsed is not
		/// reopened by its own selection. Otherwise the editors are reset.
		/// </summary>
		private void OnWindowPaneTreeViewSelected(object obj)
		{
			if (previousItem != null)
				previousItem.ReloadRequired -= OnItemModelReloadRequired;

			if (obj is GroupViewModel)
			{
				var groupViewModel = obj as GroupViewModel;
				var groupItem = groupViewModel.Group;
				if (groupItem.PersistId != null)
				{
					view.WindowPane.SetBreadcrumbs(groupViewModel);
					OpenWindowSettings(groupItem);
				}
				else
				{
					if (groupViewModel.Items.Count > 0 && !groupViewModel.WasCollapsedInLast(200))
					{
						groupViewModel.IsExpanded = true;
						groupViewModel.Items[0].IsSelected = true;
					}
					else
					{
						ResetEditors();
					}
				}
				// Groups never subscribe to ReloadRequired, so nothing stays tracked for the next
				// selection.
				previousItem = null;
				return;
			}

			if (obj is ItemViewModel)
			{
				var itemViewModel = obj as ItemViewModel;
				var item = itemViewModel.Window;

				view.WindowPane.SetBreadcrumbs(itemViewModel);
				OpenWindowSettings(item);

				// When the item's window changes its persist or category id, ReloadRequired
				// re-runs this handler with the same view model.
				itemViewModel.ReloadRequired += OnItemModelReloadRequired;
				previousItem = itemViewModel;
				return;
			}

			// Any other value, such as null when the tree selection is cleared, empties the
			// editors and breadcrumbs.
			ResetEditors();
		}

		private void OnItemModelReloadRequired(object sender, EventArgs e)
		{
			OnWindowPaneTreeViewSelected(sender);
		}

		/// <summary>
		/// Reports a match for any parameters, including null.
		/// </summary>
		public override bool IsSame(Dictionary<string, object> parameters)
		{
			return true;
		}

		public override object[] Additional => new object[] { view };
		public override string Caption => "Window Settings";
		public override string WindowType => null;
		public override event EventHandler CaptionChanged;
		public string PersistId => SettingsWindowPersistId;
		public string CategoryId => null;
		public event EventHandler<SettingsIdChangedEventArgs> CategoryChanged;
		public event EventHandler<SettingsIdChangedEventArgs> PersistIdChanged;
		/// <summary>
		/// The non-generic interface member returns the same applier as the typed SettingsApplier.
		/// </summary>
		ISettingsApplier ISettingsAware.SettingsApplier => settingsApplier;

		public ISettingsApplier<SettingsFormSettings> SettingsApplier => settingsApplier;
	}

	/// <summary>
	/// Adds two top-level menu entries that open this presenter type. "Hotkeys..." passes the
	/// category id "Hotkeys", so the window opens on the group whose PersistId is "Hotkeys".
	/// "Settings..." passes no parameters.
	/// </summary>
	public class SettingsWindowPresetInstaller : PresetInstallerBase
	{
		public override void InstallPresets(Type windowType, IPresetContainer container)
		{
			container.Add(
				new WindowPreset(WindowManager)
				{
					Caption = "&Hotkeys...",
					PutIntoSubmenu = false,
					ItemPosition = 3,
					PresenterType = windowType,
					Parameters = new Dictionary<string, object> {
						{ SettingsWindowPresenter.SelectedGroupCategoryIdParameterKey, "Hotkeys" }
					}
				}, new WindowPreset(WindowManager)
				{
					Caption = "&Settings...",
					PutIntoSubmenu = false,
					ItemPosition = 4,
					PresenterType = windowType
				}
			);
		}
	}
}
