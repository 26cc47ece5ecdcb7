/*
 * Backs a window's link-group selector. It builds one menu item for each link-manager group, plus
 * a leading unlinked item, and keeps SelectedGroup matching the LinkId in the window's saved
 * settings. Clicking an item registers the window with the manager under that item's LinkId and
 * writes the LinkId into the settings. Attach creates Groups, and ApplySettings reselects from
 * Groups, so Attach must run first.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Jalvivex.ClientTerminal.Framework.Linkage;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Settings.Library;
using Jalvivex.Common.Utils;
using Castle.Core;

namespace Jalvivex.ClientTerminal.CustomControl.LinkerControl
{
    [Interceptor(typeof(AutoNotifyPropertyChangedInterceptor))]
    public abstract class LinkerControlViewModel : AutoNotifyBaseClass, IDisposable
    {
        private ILinkManager linkManager;
        private ISettings savedSettings;

        public ObservableCollection<LinkerControlItemViewModel> Groups { get; set; }
        public virtual LinkerControlItemViewModel SelectedGroup { get; set; }

        /// <summary>
        /// This is null when no settings are applied or the settings are not linkable, which
        /// matches the unlinked item's null LinkId.
        /// </summary>
        private string LinkId => (savedSettings as ILinkableWindowPresenterSettings)?.LinkId;

        public void Attach(ILinkManager linkManager)
        {
            this.linkManager = linkManager;
            Groups = new ObservableCollection<LinkerControlItemViewModel>();
            RaisePropertyChanged(() => Groups);
            UpdateGroups();

            // Without settings, UpdateLinkSettings would throw on its type check, so selection
            // waits for ApplySettings.
            if (savedSettings == null)
                return;

            UpdateLinkSettings();
        }

        private void UpdateGroups()
        {
            // Handlers are detached before the rebuild so that items and groups are not subscribed
            // twice.
            foreach (var group in Groups)
            {
                group.Click -= OnLinkerControlClick;
            }

            foreach (var group in linkManager.Groups)
            {
                group.PropertyChanged -= OnGroupPropertyChanged;
            }

            Groups.Clear();
            
            foreach (var group in linkManager.Groups)
            {
                // The abstract item type is instantiated through the proxy creator.
                var viewModel = AutoNotifyPropertyChangedProxyCreator.Instance.Create<LinkerControlItemViewModel>();
                viewModel.LinkId = group.LinkId;
                viewModel.Symbol = group.LinkInfo.Ticker;
                viewModel.LinkColor = group.LinkColor;
                viewModel.Click += OnLinkerControlClick;
                // This subscription keeps each item's Symbol in step with later ticker changes on
                // its group.
                group.PropertyChanged += OnGroupPropertyChanged;
                Groups.Add(viewModel);
                if (viewModel.LinkId == LinkId)
                {
                    SelectedGroup = viewModel;
                }
            }

            var unlinkedGroup = AutoNotifyPropertyChangedProxyCreator.Instance.Create<LinkerControlItemViewModel>();
            unlinkedGroup.LinkId = null;
            unlinkedGroup.LinkColor = new StorableColor(93, 93, 93);
            unlinkedGroup.Click += OnLinkerControlClick;
            // The unlinked item is inserted last but placed at index 0, so it heads the menu.
            Groups.Insert(0, unlinkedGroup);

            // If presenter is `not linked` we need to select unlinked group
            if (SelectedGroup == null || SelectedGroup.LinkId == unlinkedGroup.LinkId)
            {
                SelectedGroup = unlinkedGroup;
                // Here the selection is raised explicitly, whereas a match found in the loop above
                // is raised only through the property's own notification.
                RaisePropertyChanged(() => SelectedGroup);
            }
        }

        private void OnGroupPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only LinkInfo changes are handled, since the ticker is the only group value mirrored
            // after creation.
            if (e.PropertyName != Property.NameOf<ILinkGroupSettings, LinkInfoWrapper>(s => s.LinkInfo))
                return;

            var group = sender as ILinkGroupSettings;
            if (group == null)
                throw new InvalidOperationException("Event raised not from group");
            
            // Items are matched to groups by LinkId, so two groups sharing a LinkId would update
            // only the first item.
            var groupToUpdate = Groups.FirstOrDefault(g => g.LinkId == group.LinkId);
            if (groupToUpdate == null)
                throw new NotSupportedException("Can't update group that doesn't exists in the collection");

            groupToUpdate.Symbol = group.LinkInfo.Ticker;
        }

        private void OnLinkerControlClick(object sender, LinkerControlMenuClickEventArgs e)
        {
            // Clicking the group already in use does nothing.
            if (LinkId == e.LinkId)
                return;

            var linkedSettings = savedSettings as ILinkableWindowPresenterSettings;
            if (linkedSettings == null)
                throw new NotSupportedException("Settings in LinkerControl must be LinkableWindowPresenterSettings");

            // The manager is updated before the settings; if the settings raise PropertyChanged
            // for LinkId, OnSavedSettingsPropertyChanged then reselects.
            linkManager.SetLinkGroup(savedSettings.PersistId, e.LinkId);
            linkedSettings.LinkId = e.LinkId;
        }

        public void ApplySettings(ISettings settings)
        {
            if (savedSettings != null)
            {
                // Detaching from the previous settings stops changes in those settings from moving
                // the selection.
                savedSettings.PropertyChanged -= OnSavedSettingsPropertyChanged;
            }

            savedSettings = settings;
            savedSettings.PropertyChanged += OnSavedSettingsPropertyChanged;
            UpdateLinkSettings();
        }

        #region Receiving events from settings

        private void OnSavedSettingsPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any property change on the settings triggers a reselect, not only a change to
            // LinkId.
            UpdateLinkSettings();
        }

        private void UpdateLinkSettings()
        {
            if (!(savedSettings is ILinkableWindowPresenterSettings))
                throw new InvalidOperationException("Settings must be implementation of ILinkableWindowPresenterSettings");
            
            // A null LinkId selects the unlinked item, while a LinkId with no matching group
            // leaves SelectedGroup null.
            var itemToSelect = Groups.FirstOrDefault(g => g.LinkId == LinkId);
            SelectedGroup = itemToSelect;
            RaisePropertyChanged(() => SelectedGroup);
        }
        #endregion


        /// <summary>
        /// Only the settings subscription is released here; group and item handlers stay attached.
        /// </summary>
        public virtual void Dispose()
        {
            if (savedSettings != null)
            {
                savedSettings.PropertyChanged -= OnSavedSettingsPropertyChanged;
            }
        }
    }
}
