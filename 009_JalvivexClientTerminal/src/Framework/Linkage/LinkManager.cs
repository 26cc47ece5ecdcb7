/*
 * Keeps windows that share a link group on one shared link data service, and gives every ungrouped
 * window a data service of its own. Group membership comes from the LinkGroups collection in the
 * settings, and each group's Items collection is watched so that adding or removing a persist id
 * moves that window between groups. Windows are tracked through the close manager's added and
 * removed events, which are only subscribed once the main window has been shown. Link changes
 * reported by a window are merged into a pending partial change for its group or for the window.
 * They are then pushed to the matching data service through a per-service Rx pipeline that waits
 * for a 150 ms pause before applying. Two re-entrancy flags stop settings updates and collection
 * notifications from feeding back into each other.
 */
namespace Jalvivex.ClientTerminal.Framework.Linkage
{
	using System;
	using System.Collections.Concurrent;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Collections.Specialized;
	using System.ComponentModel;
	using System.Diagnostics;
	using System.Linq;
	using System.Reactive;
	using System.Reactive.Linq;
	using System.Runtime.CompilerServices;
	using Jalvivex.ClientApi.Data;
	using Jalvivex.ClientTerminal.Framework.Linkage.Data;
	using Jalvivex.ClientTerminal.Framework.Manager;
	using Jalvivex.ClientTerminal.Framework.Manager.Views;
	using Jalvivex.ClientTerminal.Framework.Settings;
	using Jalvivex.ClientTerminal.Framework.Settings.Applier;
	using Jalvivex.ClientTerminal.Framework.Settings.Utils;
	using Jalvivex.Common.Utils;
	using NLog;
	
	/// <summary>
	/// Each window's data service lives in either groupIdToLinkDataService, under its group id, or
	/// windowToLinkDataService, under the window itself, depending on whether persistIdToGroup has
	/// an entry for the window's persist id.
	/// </summary>
	[SettingsInstallerType(typeof (LinkManagerSettingsInstaller))]
	public class LinkManager : ILinkManager, ISettingsAware<LinkManagerSettings>, ISettingsAware, ISettingsApplier<LinkManagerSettings>, ISettingsApplier
	{
		/// <summary>
		/// Reverse lookup from a group's Items collection to its LinkId, so InnerCollectionChanged
		/// can tell which group raised the event. ObservableCollection keeps the default equality,
		/// so keys match by reference.
		/// </summary>
		private readonly ConcurrentDictionary<ObservableCollection<string>, string> linkGroupsItemsToId = new ConcurrentDictionary<ObservableCollection<string>, string>();
		private readonly ConcurrentDictionary<string, ObservableCollection<string>> linkGroupsIdToItems = new ConcurrentDictionary<string, ObservableCollection<string>>();
		/// <summary>
		/// A persist id with no entry here counts as ungrouped; the value is the LinkId of the
		/// group the id is listed in.
		/// </summary>
		private readonly ConcurrentDictionary<string, string> persistIdToGroup = new ConcurrentDictionary<string, string>();
		/// <summary>
		/// Only windows registered through OnCloseManagerWindowAdded appear here; the
		/// DoIfWindowExists calls silently skip any persist id that isn't present.
		/// </summary>
		private readonly ConcurrentDictionary<string, ILinkableWindow> persistIdToWindow = new ConcurrentDictionary<string, ILinkableWindow>();
		private readonly ObservableCollection<ILinkGroupSettings> groupSettings = new ObservableCollection<ILinkGroupSettings>();
		private readonly ICloseMinimizeManager closeManager;
		private readonly ConcurrentDictionary<string, IParentLinkDataService> groupIdToLinkDataService = new ConcurrentDictionary<string, IParentLinkDataService>();
		private readonly ConcurrentDictionary<ILinkableWindow, IParentLinkDataService> windowToLinkDataService = new ConcurrentDictionary<ILinkableWindow, IParentLinkDataService>();
		/// <summary>
		/// Pending partial link changes, merged on each window notification. GetLink overlays them
		/// on the base info whenever a service is attached or moved.
		/// </summary>
		private readonly ConcurrentDictionary<string, PartialLinkInfo> groupIdToChangedLinkInfo = new ConcurrentDictionary<string, PartialLinkInfo>();
		private readonly ConcurrentDictionary<ILinkableWindow, PartialLinkInfo> windowToChangedLinkInfo = new ConcurrentDictionary<ILinkableWindow, PartialLinkInfo>();
		/// <summary>
		/// At most one throttled subscription per data service; it is disposed when the service
		/// leaves its map through TryRemoveLinkDataService.
		/// </summary>
		private readonly ConcurrentDictionary<IParentLinkDataService, IDisposable> groupLinkChangedSubscriptions = new ConcurrentDictionary<IParentLinkDataService, IDisposable>();
		private readonly ConcurrentDictionary<IParentLinkDataService, IDisposable> windowLinkChangedSubscriptions = new ConcurrentDictionary<IParentLinkDataService, IDisposable>();
		private readonly IParentLinkDataServiceFactory dataServicesFactory;
		/// <summary>
		/// Both streams wrap private events, so each Throttle subscription attaches its own handler
		/// and receives only what OnWindowLinkChanged raises.
		/// </summary>
		private readonly IObservable<EventPattern<GroupLinkChangedEventArgs>> groupLinkChangedAggregator;
		private readonly IObservable<EventPattern<GroupLinkChangedEventArgs>> windowLinkChangedAggregator;
		private static readonly NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();
		static readonly TimeSpan throttleTimeSpan = TimeSpan.FromMilliseconds(ThrottleDelayMs);
		public const string LinkManagerPersistId = "Linkage";
		public const double ThrottleDelayMs = 150;
		
		private event EventHandler<GroupLinkChangedEventArgs> GroupLinkChanged;
		private event EventHandler<GroupLinkChangedEventArgs> WindowLinkChanged;

		private DelegateCollectionSubscriptionHelper<LinkGroupSettings> groupSettingsSubscriptionHelper;
		private LinkManagerSettings savedSettings;
		private IManagedPresenter mainForm;
		/// <summary>
		/// Set while a group's Items collection is raising a notification, so that
		/// SetLinkGroupInternal ignores the settings LinkId writes made from inside that
		/// notification.
		/// </summary>
		private bool isInnerCollectionChanging;
		/// <summary>
		/// Set while SetLinkGroupInternal edits Items collections; AddPersistIdToGroup then skips
		/// moving the data service, because SetLinkGroup does that itself after the edit.
		/// </summary>
		private bool isLinkGroupSetting;

		public LinkManager(ICloseMinimizeManager closeManager, ISettingsManager settingsManager, IParentLinkDataServiceFactory dataServicesFactory)
		{
			this.closeManager = closeManager;
			this.dataServicesFactory = dataServicesFactory;

			this.groupLinkChangedAggregator = Observable.FromEventPattern<GroupLinkChangedEventArgs>(h => this.GroupLinkChanged += h, h => this.GroupLinkChanged -= h);
			this.windowLinkChangedAggregator = Observable.FromEventPattern<GroupLinkChangedEventArgs>(h => this.WindowLinkChanged += h, h => this.WindowLinkChanged -= h);

			// Settings are applied before any window events are subscribed, so the group maps are
			// filled before the first window is registered.
			this.ApplySettings(settingsManager.GetSettings(this.GetType(), this.CategoryId, this.PersistId));

			this.closeManager.ApplicationClosed += this.OnCloseManagerApplicationClosed;

			// Window tracking starts only when the main window is shown. If it doesn't exist yet,
			// a one-shot MainWindowChanged handler waits for it.
			if (this.closeManager.MainWindow != null)
			{
				this.HandleMainForm(this.closeManager.MainWindow);
			}
			else
			{
				this.closeManager.MainWindowChanged += this.OnCloseManagerMainWindowChanged;
			}
		}

		private string PersistId
		{
			get { return LinkManagerPersistId; }
		}

		private string CategoryId
		{
			get { return null; }
		}

		ISettings ISettingsApplier.Settings
		{
			get { return this.savedSettings; }
		}
		/// <summary>
		/// Replacing settings detaches the old settings object, tears down every group known so far
		/// and rebuilds the groups from the new LinkGroups, then raises NewSettings.
		/// </summary>
		public void ApplySettings(LinkManagerSettings cast)
		{
			if (this.savedSettings != null)
			{
				this.savedSettings.PropertyChanged -= this.OnSettingsPropertyChanged;
				// The helper only exists once a previous ApplySettings call has run, and the
				// savedSettings check guarantees that.
				this.groupSettingsSubscriptionHelper.Dispose();
			}

			this.savedSettings = cast;

			this.savedSettings.PropertyChanged += this.OnSettingsPropertyChanged;
			// Runs after savedSettings is replaced, so ApplyGroupsCache reads the new LinkGroups
			// collection.
			this.ResetGroupsCache();
			// Routes later additions to and removals from LinkGroups into AddGroup and
			// RemoveGroup.
			this.groupSettingsSubscriptionHelper = new DelegateCollectionSubscriptionHelper<LinkGroupSettings>(this.savedSettings.LinkGroups, this.savedSettings.LinkGroups, this.OnLinkGroupSettingsCollectionAdd,
			                                                                                                   this.OnLinkGroupSettingsCollectionRemove, null, false);

			this.OnNewSettings(EventArgs.Empty);
		}
		public ObservableCollection<ILinkGroupSettings> Groups
		{
			get { return this.groupSettings; }
		}
		public event EventHandler NewSettings;

		private void RaiseGroupLinkChanged(GroupLinkChangedEventArgs args)
		{
			this.GroupLinkChanged.Raise(this, args);
		}
		private void RaiseWindowLinkChanged(GroupLinkChangedEventArgs args)
		{
			this.WindowLinkChanged.Raise(this, args);
		}

		/// <summary>
		/// Linear search of groupSettings by LinkId. A missing group throws
		/// InvalidOperationException rather than returning null, so callers never need a null
		/// check.
		/// </summary>
		private ILinkGroupSettings GetGroupSettings(string groupId, string noSuchElementExceptionMessage)
		{
			ILinkGroupSettings retval = this.groupSettings.FirstOrDefault(g => g.LinkId == groupId);

			if (retval != null) return retval;

			throw new InvalidOperationException(noSuchElementExceptionMessage);
		}
		private ILinkGroupSettings GetGroupSettings(string groupId)
		{
			const string message = "Link group isn't in the collection: ";

			return this.GetGroupSettings(groupId, message + groupId);
		}

		private void DoIfWindowExists(string persistId, Action<ILinkableWindow> actionIfWindowExists)
		{
			ILinkableWindow window;
			if (this.persistIdToWindow.TryGetValue(persistId, out window))
			{
				actionIfWindowExists(window);
			}
		}

		/// <summary>
		/// Public entry for moving a window: membership is updated first, and the data service is
		/// swapped only if membership actually changed and the window is currently registered.
		/// </summary>
		public void SetLinkGroup(string windowPersistId, string linkGroupId)
		{
			var oldGroupId = this.GetGroupIdByPersistId(windowPersistId);

			// oldGroupId is read before the internal call changes persistIdToGroup, so
			// ChangeLinkDataService still learns where the window came from.
			if (this.SetLinkGroupInternal(windowPersistId, oldGroupId, linkGroupId))
			{
				this.DoIfWindowExists(windowPersistId, window => this.ChangeLinkDataService(window, oldGroupId, linkGroupId));
			}
		}
		/// <summary>
		/// Edits the Items collections of the old and new groups; the resulting collection
		/// notifications update persistIdToGroup. Returns false when nothing should move, and true
		/// otherwise, even if neither group id is registered.
		/// </summary>
		private bool SetLinkGroupInternal(string windowPersistId, string oldGroupId, string newGroupId)
		{
			// Without this guard, a LinkId write made by AddPersistIdToGroup or
			// RemovePersistIdFromGroup during a collection notification would re-enter here and
			// edit the collection again.
			if (this.isInnerCollectionChanging) return false;

			if (oldGroupId == newGroupId) return false;

			this.isLinkGroupSetting = true;

			try
			{
				if (oldGroupId != null)
				{
					if (this.linkGroupsIdToItems.ContainsKey(oldGroupId))
					{
						var group = this.GetGroupSettings(oldGroupId, "Old link group isn't in the collection.");
						group.Items.Remove(windowPersistId);
						// A group left with no members forgets its link, so the next window to
						// join sets it afresh.
						if (group.Items.Count == 0)
						{
							group.LinkInfo = LinkInfo.Empty;
						}
					}
				}

				if (newGroupId != null)
				{
					if (this.linkGroupsIdToItems.ContainsKey(newGroupId))
					{
						if (!this.linkGroupsIdToItems[newGroupId].Contains(windowPersistId))
						{
							var group = this.GetGroupSettings(newGroupId, "New link group isn't in the collection.");

							// The first window to join an empty group seeds the group's LinkInfo
							// from its own current link. For example, joining an empty group "2"
							// copies the window's GetLink() into group "2" before the Add
							// notification fires.
							if (group.Items.Count == 0)
							{
								this.DoIfWindowExists(windowPersistId, window => group.LinkInfo = window.GetLink());
							}

							group.Items.Add(windowPersistId);
						}
					}
				}
			}
			finally
			{
				this.isLinkGroupSetting = false;
			}

			return true;
		}
		private string GetGroupIdByPersistId(string persistId)
		{
			string retval;
			this.persistIdToGroup.TryGetValue(persistId, out retval);
			return retval;
		}

		/// <summary>
		/// Base info comes from the window itself when ungrouped, or from the group's stored
		/// LinkInfo when grouped. Any pending partial change recorded for that key is merged over
		/// it.
		/// </summary>
		protected virtual LinkInfo GetLink(string groupId, ILinkableWindow window)
		{
			var curLinkInfo = groupId == null
			                  ? window.GetLink()
			                  : (LinkInfo) this.GetGroupSettings(groupId).LinkInfo;

			PartialLinkInfo changedLinkInfo;
			if (groupId == null ? this.windowToChangedLinkInfo.TryGetValue(window, out changedLinkInfo)
			                    : this.groupIdToChangedLinkInfo.TryGetValue(groupId, out changedLinkInfo))
			{
				return curLinkInfo.GetMergedInfo(changedLinkInfo);
			}

			return curLinkInfo;
		}

		/// <summary>
		/// Filters the shared stream down to one data service and waits for a 150 ms quiet period
		/// before calling the handler with the last event. If the service already has a
		/// subscription, the new one is disposed, so repeated calls for the same service are
		/// harmless.
		/// </summary>
		private static void TrySubscribeLinkChangedThrottled(IObservable<EventPattern<GroupLinkChangedEventArgs>> eventAggregator, ConcurrentDictionary<IParentLinkDataService, IDisposable> subscriptionDict, Action<EventPattern<GroupLinkChangedEventArgs>> handler, IParentLinkDataService service)
		{
			var disposable = eventAggregator.Where(e => e.EventArgs.DataService == service)
			                                .Throttle(throttleTimeSpan)
			                                .Subscribe(handler);

			logger.Debug("LinkManager: TrySubscribeLinkChangedThrottled to [{0}].", service);

			if (!subscriptionDict.TryAdd(service, disposable))
			{
				disposable.Dispose();
			}
		}
		private static void TryUnsubscribeLinkChangedThrottled(ConcurrentDictionary<IParentLinkDataService, IDisposable> subscriptionDict, IParentLinkDataService service)
		{
			logger.Debug("LinkManager: TryUnsubscribeLinkChangedThrottled from [{0}].", service);

			IDisposable disposable;
			if (subscriptionDict.TryRemove(service, out disposable))
			{
				disposable.Dispose();
			}
		}
		

		/// <summary>
		/// Registers an existing service under a new key. It fails when that key already has a
		/// service, and in that case nothing is subscribed.
		/// </summary>
		private bool TryAddLinkDataService(ILinkableWindow window, string groupId, IParentLinkDataService linkDataService)
		{
			if (groupId == null)
			{
				if (this.windowToLinkDataService.TryAdd(window, linkDataService))
				{
					TrySubscribeLinkChangedThrottled(this.windowLinkChangedAggregator, this.windowLinkChangedSubscriptions, this.OnThrottledWindowLinkChanged, linkDataService);
					return true;
				}

				return false;
			}

			if (this.groupIdToLinkDataService.TryAdd(groupId, linkDataService))
			{
				TrySubscribeLinkChangedThrottled(this.groupLinkChangedAggregator, this.groupLinkChangedSubscriptions, this.OnThrottledGroupLinkChanged, linkDataService);
				return true;
			}

			return false;
		}
		/// <summary>
		/// Pending changes for the key are dropped whether or not a service was found, so a moved
		/// service doesn't carry the old key's changes.
		/// </summary>
		private bool TryRemoveLinkDataService(ILinkableWindow window, string groupId, out IParentLinkDataService linkDataService)
		{
			PartialLinkInfo outChangedLinkInfo;

			if (groupId == null)
			{
				this.windowToChangedLinkInfo.TryRemove(window, out outChangedLinkInfo);

				if (this.windowToLinkDataService.TryRemove(window, out linkDataService))
				{
					TryUnsubscribeLinkChangedThrottled(this.windowLinkChangedSubscriptions, linkDataService);
					return true;
				}

				return false;
			}
				
			this.groupIdToChangedLinkInfo.TryRemove(groupId, out outChangedLinkInfo);
			if (this.groupIdToLinkDataService.TryRemove(groupId, out linkDataService))
			{
				TryUnsubscribeLinkChangedThrottled(this.groupLinkChangedSubscriptions, linkDataService);
				return true;
			}

			return false;
		}
		/// <summary>
		/// Reuses the service already mapped to the group or window, or creates one. The throttled
		/// subscription is requested each time and deduplicated by
		/// TrySubscribeLinkChangedThrottled.
		/// </summary>
		private IParentLinkDataService GetOrAddNewLinkDataService(ILinkableWindow window, string groupId)
		{
			IParentLinkDataService newLinkDataService;

			if (groupId == null)
			{
				newLinkDataService = this.GetOrAddDataService(this.windowToLinkDataService, window);

				TrySubscribeLinkChangedThrottled(this.windowLinkChangedAggregator, this.windowLinkChangedSubscriptions, this.OnThrottledWindowLinkChanged, newLinkDataService);
			}
			else
			{
				newLinkDataService = this.GetOrAddDataService(this.groupIdToLinkDataService, groupId);

				TrySubscribeLinkChangedThrottled(this.groupLinkChangedAggregator, this.groupLinkChangedSubscriptions, this.OnThrottledGroupLinkChanged, newLinkDataService);
			}

			return newLinkDataService;
		}
		/// <summary>
		/// Creates a service only on a miss. If another thread inserted one first, GetOrAdd returns
		/// that one and the extra instance is destroyed through the factory.
		/// </summary>
		private IParentLinkDataService GetOrAddDataService<TKey>(ConcurrentDictionary<TKey, IParentLinkDataService> dictionary, TKey key)
		{
			IParentLinkDataService retval;
			if (dictionary.TryGetValue(key, out retval))
			{
				return retval;
			}

			var added = this.dataServicesFactory.Create();

			retval = dictionary.GetOrAdd(key, added);

			if (retval != added)
			{
				this.dataServicesFactory.Destroy(added);
			}

			return retval;
		}

		/// <summary>
		/// Used when a window first appears: the service gets its link before being handed to the
		/// window.
		/// </summary>
		private void AddLinkDataService(ILinkableWindow window, string groupId)
		{
			var newLinkDataService = this.GetOrAddNewLinkDataService(window, groupId);
			newLinkDataService.SetLink(this.GetLink(groupId, window));
			window.SetLinkDataService(newLinkDataService);
		}
		/// <summary>
		/// Moves a window's data service from its old key to the new one. The old service can only
		/// be taken along if nobody else uses it: either the window was ungrouped, or the old group
		/// is now empty.
		/// </summary>
		private void ChangeLinkDataService(ILinkableWindow window, string oldGroupId, string newGroupId)
		{
			if (oldGroupId == newGroupId)
			{
				return;
			}

			// GetGroupSettings throws if the old group has been removed from groupSettings.
			if (oldGroupId == null ||
				this.GetGroupSettings(oldGroupId).Items.Count == 0)
			{
				IParentLinkDataService oldLinkDataService;
				if (!this.TryRemoveLinkDataService(window, oldGroupId, out oldLinkDataService))
				{
					const string postfix = " link data service.";
					throw new InvalidOperationException("Unable to remove " + (oldGroupId ?? "<no group>") + postfix);
				}

				// The new key has no service yet, so the old instance is moved and relinked. For
				// example, an ungrouped window joining an empty group "1" takes its own service to
				// "1" and gets group "1"'s link.
				if (this.TryAddLinkDataService(window, newGroupId, oldLinkDataService))
				{
					var oldInfo = oldLinkDataService.LinkInfo;
					oldLinkDataService.SetLink(this.GetLink(newGroupId, window));

					logger.Info("Link data service from group {0} with Info={2} moved to group {1} with Info={3} ({4}).", 
							 oldGroupId ?? "<no group>", 
							 newGroupId ?? "<no group>",
							 oldInfo, oldLinkDataService.LinkInfo, oldLinkDataService
							);

					return;
				}

				// The new key already has a service, such as a group with other members, so the
				// freed instance is destroyed and the window joins the existing one.
				this.dataServicesFactory.Destroy(oldLinkDataService);
			}

			// Reached when the old group still has members, so its service stays with them and the
			// window gets the new key's service.
			var newLinkDataService = this.GetOrAddNewLinkDataService(window, newGroupId);
			newLinkDataService.SetLink(this.GetLink(newGroupId, window));

			logger.Info("LinkManager: window from group {0} moved to group {1} with Info={2} ({3}).", oldGroupId ?? "<no group>", newGroupId ?? "<no group>", newLinkDataService.LinkInfo, newLinkDataService);

			window.SetLinkDataService(newLinkDataService);
		}
		
		/// <summary>
		/// Drops the pending change first, so a later window reusing the entry starts clean. The
		/// service is then destroyed through the factory rather than moved.
		/// </summary>
		private void RemoveWindowLinkDataService(ILinkableWindow window)
		{
			PartialLinkInfo changedInfo;
			this.windowToChangedLinkInfo.TryRemove(window, out changedInfo);

			IParentLinkDataService linkDataService;
			if (!this.windowToLinkDataService.TryRemove(window, out linkDataService))
			{
				logger.Error("LinkManager: unsubscribing presenter data service failed (not found).");
				return;
			}

			logger.Info("LinkManager: unsubscribing presenter data service, Info={0}.", linkDataService.LinkInfo);

			this.dataServicesFactory.Destroy(linkDataService);
		}
		private void RemoveGroupLinkDataService(ILinkableWindow window, string groupId)
		{
			PartialLinkInfo changedInfo;
			this.groupIdToChangedLinkInfo.TryRemove(groupId, out changedInfo);

			IParentLinkDataService linkDataService;
			if (!this.groupIdToLinkDataService.TryRemove(groupId, out linkDataService))
			{
				logger.Error("LinkManager: unsubscribing group data service failed (not found).");
				return;
			}

			logger.Info("LinkManager: unsubscribing group data service, Info={0}.", linkDataService.LinkInfo);

			this.dataServicesFactory.Destroy(linkDataService);
		}
		/// <summary>
		/// Destroys every service in both maps and then empties them.
		/// </summary>
		private void RemoveAllLinkDataServices()
		{
			logger.Info("LinkManager: unsubscribing all.");

			this.groupIdToLinkDataService.ForEach(tds => this.dataServicesFactory.Destroy(tds.Value));
			this.windowToLinkDataService.ForEach(tds => this.dataServicesFactory.Destroy(tds.Value));

			this.groupIdToLinkDataService.Clear();
			this.windowToLinkDataService.Clear();
		}

		private void OnNewSettings(EventArgs e)
		{
			var handler = this.NewSettings;
			if (handler != null) handler(this, e);
		}
		private void HandleMainForm(IManagedPresenter form)
		{
			this.mainForm = form;
			this.mainForm.Shown += this.OnMainFormShown;
		}
		private void OnMainFormShown(object sender, EventArgs e)
		{
			this.HandleMainFormShown();
		}
		/// <summary>
		/// Unsubscribes itself so that only the first main window reported is used.
		/// </summary>
		private void OnCloseManagerMainWindowChanged(object sender, WindowChangedEventArgs e)
		{
			this.closeManager.MainWindowChanged -= this.OnCloseManagerMainWindowChanged;
			this.HandleMainForm(e.Window);
		}
		/// <summary>
		/// Detaches from the close manager and from every tracked window before destroying all data
		/// services.
		/// </summary>
		private void OnCloseManagerApplicationClosed(object sender, EventArgs e)
		{
			this.closeManager.WindowAdded -= this.OnCloseManagerWindowAdded;
			this.closeManager.WindowRemoved -= this.OnCloseManagerWindowRemoved;

			foreach (var window in this.persistIdToWindow.Values)
			{
				window.LinkChanged -= this.OnWindowLinkChanged;
				window.PersistIdChanged -= this.OnWindowPersistIdChanged;

				if (window.GetSettings() != null)
				{
					window.GetSettings().PropertyChanged -= this.OnWindowSettingsChanged;
				}
			}

			this.RemoveAllLinkDataServices();
		}
		/// <summary>
		/// Detaches the closing window and removes its group membership with isClosing set, which
		/// keeps the saved LinkId for most window types and skips moving services. It then releases
		/// either the window's own service or, if the group becomes empty, the group's service.
		/// </summary>
		private void OnCloseManagerWindowRemoved(object sender, WindowChangedEventArgs e)
		{
			var window = e.Window as ILinkableWindow;
			if (window == null)
			{
				return;
			}

			var persistId = window.PersistId;

			window.LinkChanged -= this.OnWindowLinkChanged;
			window.PersistIdChanged -= this.OnWindowPersistIdChanged;
			if (window.GetSettings() != null)
			{
				window.GetSettings().PropertyChanged -= this.OnWindowSettingsChanged;
			}

			// Called before removing the window from persistIdToWindow, so the lambda inside still
			// finds the window.
			var removedLinkGroupId = this.RemovePersistIdFromGroup(persistId, true);

			// On a miss, TryRemove sets window to null. That is harmless below because
			// RemoveGroupLinkDataService ignores its window argument.
			if (this.persistIdToWindow.TryRemove(persistId, out window))
			{
				if (removedLinkGroupId == null)
				{
					this.RemoveWindowLinkDataService(window);
					return;
				}
			}
			else
			{
				logger.Error("Could not find window persist id {0}", persistId);

				if (removedLinkGroupId == null)
				{
					return;
				}
			}

			// Removing the id from Items raises InnerCollectionChanged, but persistIdToGroup no
			// longer holds it, so that nested removal returns null at once.
			var group = this.GetGroupSettings(removedLinkGroupId, "Window closed in group that doesn't exists.");
			group.Items.Remove(persistId);
			if (group.Items.Count == 0)
			{
				this.RemoveGroupLinkDataService(window, removedLinkGroupId);
				group.LinkInfo = LinkInfo.Empty;
			}
		}
		/// <summary>
		/// Hook for derived classes to adjust or filter an incoming change before it is merged;
		/// returning an empty change drops it.
		/// </summary>
		protected virtual PartialLinkInfo FixChanges(PartialLinkInfo changedLinkInfo)
		{
			return changedLinkInfo;
		}
		/// <summary>
		/// Each non-empty change is merged into the pending change for the window's group, or for
		/// the window if ungrouped. An event is raised only if that key already has a data service.
		/// </summary>
		private void OnWindowLinkChanged(object sender, WindowLinkChangedEventArgs args)
		{
			var window = sender as ILinkableWindow;

			if (window == null)
			{
				var message = "Received link changed from non-window presenter of type " + sender.GetType().Name + ", but link manager works only with windows.";
				throw new InvalidOperationException(message);
			}

			// Senders other than ILinkableWindow throw above, so FixChanges only sees changes from
			// windows.
			var change = this.FixChanges(args.ChangedLinkInfo);

			if (change.IsEmpty)
			{
				return;
			}

			string groupId;
			// Group membership is checked by the window's current PersistId, so a window in a
			// group feeds the group's shared pending change.
			if (this.persistIdToGroup.TryGetValue(window.PersistId, out groupId))
			{
				var mergedInfo = this.groupIdToChangedLinkInfo.AddOrUpdate(
																	groupId,
																	s => change,
																	(s, oldLinkInfo) => change.GetMergedInfo(oldLinkInfo));

				IParentLinkDataService linkDataService;
				if (this.groupIdToLinkDataService.TryGetValue(groupId, out linkDataService))
				{
					this.RaiseGroupLinkChanged(new GroupLinkChangedEventArgs(linkDataService, groupId, mergedInfo));
				}
			}
			else
			{
				var changedInfo = this.windowToChangedLinkInfo.AddOrUpdate(
																	window,
																	s => change,
																	(s, oldLinkInfo) => change.GetMergedInfo(oldLinkInfo));

				IParentLinkDataService linkDataService;
				if (this.windowToLinkDataService.TryGetValue(window, out linkDataService))
				{
					this.RaiseWindowLinkChanged(new GroupLinkChangedEventArgs(linkDataService, changedInfo));
				}
			}
		}
		/// <summary>
		/// Runs once the 150 ms quiet period ends. It applies the merged change to the group's
		/// service and copies the service's resulting LinkInfo back into the group settings.
		/// </summary>
		private void OnThrottledGroupLinkChanged(EventPattern<GroupLinkChangedEventArgs> e)
		{
			var args = e.EventArgs;

			var group = this.GetGroupSettings(args.GroupId, "GroupLinkChanged event raised in group not from collection.");
			
			// Skips the update when the group already holds this link, which avoids writing the
			// settings again.
			if ((LinkInfo) group.LinkInfo == args.ChangedLinkInfo)
			{
				return;
			}

			args.DataService.SetLink(args.ChangedLinkInfo);
			group.LinkInfo = args.DataService.LinkInfo;
		}
		/// <summary>
		/// Ungrouped windows have no settings record to update, so only the service is relinked.
		/// </summary>
		private void OnThrottledWindowLinkChanged(EventPattern<GroupLinkChangedEventArgs> e)
		{
			var args = e.EventArgs;

			args.DataService.SetLink(args.ChangedLinkInfo);
		}

		/// <summary>
		/// Registers a newly opened window unless its persist id is already tracked. It subscribes
		/// to the window's events, checks that the window and its settings agree on the persist id,
		/// applies the LinkId saved in those settings, and finally attaches a data service.
		/// </summary>
		private void OnCloseManagerWindowAdded(object sender, WindowChangedEventArgs e)
		{
			var window = e.Window as ILinkableWindow;
			if (window == null)
			{
				return;
			}

			// A duplicate persist id leaves the second window without subscriptions or a data
			// service.
			if (!this.persistIdToWindow.TryAdd(window.PersistId, window))
			{
				return;
			}

			window.LinkChanged += this.OnWindowLinkChanged;
			window.PersistIdChanged += this.OnWindowPersistIdChanged;

			if (window.GetSettings() != null)
			{
				window.GetSettings().PropertyChanged += this.OnWindowSettingsChanged;
			}

			var settings = window.GetSettings() as LinkableWindowPresenterSettings;
			if (settings != null && settings.PersistId != window.PersistId)
			{
				throw new InvalidOperationException(
					$"PersistId is inconsistent between a window ({window.PersistId}) and its settings ({settings.PersistId}), window type is {window.WindowType}");
			}

			// The saved LinkId wins over any membership already listed for this persist id. The
			// data service is created afterwards under whichever group ends up in effect.
			var newGroupId = this.AdjustLinkGroupInternal(settings, this.GetGroupIdByPersistId(window.PersistId));

			this.AddLinkDataService(window, newGroupId);
		}
		/// <summary>
		/// Returns the group the window ends up in: the saved LinkId if SetLinkGroupInternal made
		/// the move, otherwise the current group.
		/// </summary>
		private string AdjustLinkGroupInternal(LinkableWindowPresenterSettings linkSettings, string currentGroupId)
		{
			if (linkSettings == null)
			{
				return currentGroupId;
			}

			if (linkSettings.PersistId == null)
			{
				throw new InvalidOperationException("linkSettings.PersistId cannot be null");
			}

			if (!this.SetLinkGroupInternal(linkSettings.PersistId, currentGroupId, linkSettings.LinkId))
			{
				return currentGroupId;
			}

			return linkSettings.LinkId;
		}

		/// <summary>
		/// Responds only to LinkId changes, so editing a window's group in its settings moves the
		/// window to that group.
		/// </summary>
		private void OnWindowSettingsChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName != "LinkId")
			{
				return;
			}

			var linkSettings = sender as LinkableWindowPresenterSettings;
			if (linkSettings == null)
			{
				return;
			}

			this.SetLinkGroup(linkSettings.PersistId, linkSettings.LinkId);
		}
	   
		/// <summary>
		/// Re-keys the window under its new persist id, re-applies the LinkId from its settings,
		/// and moves the data service from the group of the old id to the resulting group.
		/// </summary>
		private void OnWindowPersistIdChanged(object sender, SettingsIdChangedEventArgs args)
		{
			ILinkableWindow removed;

			// Read before the re-key, while lookups by the old id still work.
			var oldGroupId = this.GetGroupIdByPersistId(args.OldId);

			if (!this.persistIdToWindow.TryRemove(args.OldId, out removed))
			{
				throw new InvalidOperationException("Link manager: can't find window corresponding to the old persistId=" + args.OldId + ".");
			}

			// Subscribes the settings PropertyChanged handler again, in case the window's settings
			// object changed along with its id.
			if (args.Window.GetSettings() != null)
			{
				args.Window.GetSettings().PropertyChanged += this.OnWindowSettingsChanged;
			}

			this.persistIdToWindow.TryAdd(args.NewId, removed);

			var settings = removed.GetSettings() as LinkableWindowPresenterSettings;
			Trace.Assert(settings == null || settings.PersistId == args.NewId, "Inconsistent persistId.");
			if (settings != null && settings.PersistId != args.NewId)
			{
				throw new InvalidOperationException("PersistId is inconsistent between a window (" + args.NewId + ") and its settings (" + settings.PersistId + "), window type is " + removed.WindowType);
			}

			var newGroupId = this.AdjustLinkGroupInternal(settings, this.GetGroupIdByPersistId(args.NewId));

			this.ChangeLinkDataService(removed, oldGroupId, newGroupId);
		}

		/// <summary>
		/// Window tracking begins here, which is why the constructor waits for the main form's
		/// Shown event.
		/// </summary>
		private void HandleMainFormShown()
		{
			this.closeManager.WindowAdded += this.OnCloseManagerWindowAdded;
			this.closeManager.WindowRemoved += this.OnCloseManagerWindowRemoved;
		}

		public LinkManagerSettings Settings
		{
			get
			{
				return this.savedSettings;
			}
		}

		public void ApplySettings(ISettings settings)
		{
			this.ApplySettings((LinkManagerSettings) settings);
		}

		private void OnLinkGroupSettingsCollectionRemove(LinkGroupSettings item, int oldIndex)
		{
			this.RemoveGroup(item);
			this.OnNewSettings(EventArgs.Empty);
		}

		private void OnLinkGroupSettingsCollectionAdd(LinkGroupSettings item, int index)
		{
			this.AddGroup(item);
			this.OnNewSettings(EventArgs.Empty);
		}

		private void ApplyGroupsCache()
		{
			if (this.savedSettings == null)
			{
				return;
			}

			foreach (var group in this.savedSettings.LinkGroups)
			{
				this.AddGroup(group);
			}
		}
		/// <summary>
		/// Tears down every group currently listed and rebuilds from savedSettings. Entries in
		/// groupSettings that aren't LinkGroupSettings are left in place.
		/// </summary>
		private void ResetGroupsCache()
		{
			// The list is copied because RemoveGroup removes entries from groupSettings during the
			// loop.
			foreach (var group in this.groupSettings.OfType<LinkGroupSettings>().ToList())
			{
				this.RemoveGroup(group);
			}

			this.ApplyGroupsCache();
		}
		/// <summary>
		/// Unregisters the group and ungroups each of its members without changing the Items
		/// collection itself. Members get their LinkId cleared and are moved to their own data
		/// service.
		/// </summary>
		private void RemoveGroup(LinkGroupSettings group)
		{
			string retval;
			this.linkGroupsItemsToId.TryRemove(group.Items, out retval);
			ObservableCollection<string> temp;
			this.linkGroupsIdToItems.TryRemove(group.LinkId, out temp);

			foreach (var persistId in group.Items.ToList())
			{
				if (persistId == null)
				{
					logger.Warn("Null item in group {0}", group.LinkId);
				}
				else
				{
					this.RemovePersistIdFromGroup(persistId);
				}
			}

			// Detached only after the members are processed; the processing doesn't edit Items, so
			// no notification is missed.
			group.Items.CollectionChanged -= this.InnerCollectionChanged;

			this.groupSettings.Remove(group);
		}
		/// <summary>
		/// Marks a persist id as a member, copies the group id into the window's settings if it
		/// differs, and moves the window's service, treating the window as coming from no group.
		/// </summary>
		private void AddPersistIdToGroup(string persistId, string groupId)
		{
			// Set before the LinkId write below, so the re-entrant SetLinkGroup that the write
			// causes sees the same old and new group and does nothing.
			this.persistIdToGroup[persistId] = groupId;

			this.DoIfWindowExists(persistId, window =>
			{
				var persistent = window.GetSettings() as ILinkableWindowPresenterSettings;
				if (persistent != null && persistent.LinkId != groupId)
				{
					persistent.LinkId = groupId;
				}

				// While SetLinkGroupInternal is running, the caller moves the service itself;
				// moving it here too would do the work twice.
				if (!this.isLinkGroupSetting)
				{
					this.ChangeLinkDataService(window, null, groupId);                  
				}
			});
		}
		/// <summary>
		/// Returns the group the id was in, or null if it was ungrouped. With isClosing set, the
		/// saved LinkId stays, unless window.GetType().IsSingle() is true, and no service is moved,
		/// because the window is going away.
		/// </summary>
		private string RemovePersistIdFromGroup(string persistId, bool isClosing = false)
		{
			string groupId;
			if (!this.persistIdToGroup.TryRemove(persistId, out groupId))
			{
				return null;
			}

			this.DoIfWindowExists(persistId, window =>
			{
				var persistent = window.GetSettings() as ILinkableWindowPresenterSettings;
				if (persistent != null)
				{
					if (!isClosing || window.GetType().IsSingle())
					{
						persistent.LinkId = null;
					}
				}

				// The mapping is already removed at this point, so a re-entrant SetLinkGroup
				// caused by the LinkId write sees null to null and does nothing.
				if (!this.isLinkGroupSetting && !isClosing)
				{
					this.ChangeLinkDataService(window, groupId, null);                  
				}
			});	
			
			return groupId;
		}
		/// <summary>
		/// Registers a group in both lookups and watches its Items. Each listed persist id is then
		/// assigned to the group. A LinkId that is already registered throws.
		/// </summary>
		private void AddGroup(LinkGroupSettings group)
		{
			if (!this.linkGroupsIdToItems.TryAdd(group.LinkId, group.Items))
			{
				throw new InvalidOperationException($"Failed to add new group: id={group.LinkId} already exists in the dictionary.");
			}

			this.linkGroupsItemsToId[group.Items] = group.LinkId;

			group.Items.CollectionChanged += this.InnerCollectionChanged;

			// The check prevents duplicate entries, since groupSettings is also exposed through
			// the public Groups property.
			if (!this.groupSettings.Contains(group))
			{
				this.groupSettings.Add(group);
			}

			foreach (var persistId in group.Items.ToList())
			{
				if (persistId == null)
				{
					logger.Warn("Null item in group {0}", group.LinkId);
				}
				else
				{
					this.AddPersistIdToGroup(persistId, group.LinkId);
				}
			}
		}
		/// <summary>
		/// Maps each Items change into persistIdToGroup updates, then raises NewSettings.
		/// </summary>
		private void InnerCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			this.isInnerCollectionChanging = true;

			// Throws KeyNotFoundException for a collection that was never registered through
			// AddGroup.
			var groupId = this.linkGroupsItemsToId[(ObservableCollection<string>) sender];

			switch (e.Action)
			{
				case NotifyCollectionChangedAction.Add:
					foreach (string persistId in e.NewItems)
					{
						this.AddPersistIdToGroup(persistId, groupId);
					}
				break;
				case NotifyCollectionChangedAction.Remove:
					foreach (string persistId in e.OldItems)
					{
						this.RemovePersistIdFromGroup(persistId);
					}
				break;
				case NotifyCollectionChangedAction.Replace:
					foreach (string persistId in e.OldItems)
					{
						this.RemovePersistIdFromGroup(persistId);
					}

					foreach (string persistId in e.NewItems)
					{
						this.AddPersistIdToGroup(persistId, groupId);
					}
				break;
				// Reset ungroups every persist id in persistIdToGroup, including members of other
				// groups. Move has no case and changes nothing.
				case NotifyCollectionChangedAction.Reset:
					foreach (var p in this.persistIdToGroup.ToList())
					{
						this.RemovePersistIdFromGroup(p.Key);
					}
				break;
			}

			this.OnNewSettings(EventArgs.Empty);

			this.isInnerCollectionChanging = false;
		}

		private void OnSettingsPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
		}

		ISettingsApplier ISettingsAware.SettingsApplier { get { return this; } }

		ISettingsApplier<LinkManagerSettings> ISettingsAware<LinkManagerSettings>.SettingsApplier { get { return this; } }

		/// <summary>
		/// GroupId is null for the per-window form; ChangedLinkInfo carries the merged pending
		/// change, not just the latest single change.
		/// </summary>
		private class GroupLinkChangedEventArgs : EventArgs
		{
			private readonly IParentLinkDataService dataService;
			private readonly string groupId;
			private readonly PartialLinkInfo changedLinkInfo;

			public GroupLinkChangedEventArgs(IParentLinkDataService dataService, string groupId, PartialLinkInfo changedLinkInfo)
			{
				this.dataService = dataService;
				this.groupId = groupId;
				this.changedLinkInfo = changedLinkInfo;
			}

			public GroupLinkChangedEventArgs(IParentLinkDataService dataService, PartialLinkInfo newLinkInfo) : this(dataService, null, newLinkInfo)
			{
			}

			public IParentLinkDataService DataService
			{
				get { return this.dataService; }
			}

			public string GroupId
			{
				get { return this.groupId; }
			}

			public PartialLinkInfo ChangedLinkInfo
			{
				get { return this.changedLinkInfo; }
			}
		}

	}
}
