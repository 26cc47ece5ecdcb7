/*
 * Keeps a list of view models for order-sending hotkey bindings in step with the binding
 * collection of HotkeyManagerSettings. Attach builds the list from the current bindings, then
 * registers add, remove and move callbacks plus a CollectionChanged handler on that collection.
 * Each callback marshals its change onto the UI thread through the stored dispatcher. Bindings
 * whose parameters are not OrderCommandParameters never get a view model. New bindings are created
 * by adding to the settings collection, and Detach disposes the subscription helper.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Jalvivex.ClientApi.Exec;
using Jalvivex.ClientTerminal.Framework;
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Jalvivex.ClientTerminal.Framework.Hotkeys;
using Jalvivex.ClientTerminal.Framework.Hotkeys.Conflicts;
using Jalvivex.ClientTerminal.Part.HotkeyCommands.Order;
using Jalvivex.ClientTerminal.Framework.Settings.Utils;
using Jalvivex.Common.Utils;
using Castle.Core;
using SciChart.Charting.Common.Helpers;
using SciChart.Charting.Visuals.Annotations;

namespace Jalvivex.ClientTerminal.Part.SettingsForm.ViewModels
{
    [Interceptor(typeof(AutoNotifyPropertyChangedInterceptor))]
    public abstract class HotkeyTabViewModel : AutoNotifyBaseClass
    {
        /// <summary>
        /// Passed to ExecuteInUIThread so every change to HotkeyBindings runs on the UI thread,
        /// even when the settings collection changes from another thread.
        /// </summary>
        private readonly DispatcherObject dispatcher;
        private IHotkeyManager hotkeyManager;
        private HotkeyManagerSettings hotkeyManagersettings;
        private IHotkeyConflictService conflictService;
        private DelegateCollectionSubscriptionHelper<HotkeyBindingItem> helper;

        protected HotkeyTabViewModel(DispatcherObject disp)
        {
            dispatcher = disp;
        }

        public virtual ObservableCollection<HotkeyBindingItemViewModel> HotkeyBindings { get; set; }

        public virtual ICommand AddNewHotkeyCommand { get; set; }

        /// <summary>
        /// Replaces HotkeyBindings with a new empty collection on each call. With null settings, no
        /// bindings are loaded, no callbacks are registered and helper stays null.
        /// </summary>
        public void Attach(IHotkeyManager manager, HotkeyManagerSettings settings,
            IHotkeyConflictService service, IDestinationsProvider destinationsProvider)
        {
            DestinationsProvider = destinationsProvider;
            HotkeyBindings = new ObservableCollection<HotkeyBindingItemViewModel>();
            hotkeyManager = manager;

            hotkeyManagersettings = settings;
            RaisePropertyChanged(() => HotkeyBindings);
            conflictService = service;
            if (hotkeyManagersettings != null)
            {
                //synchronize with hotkey manager settings
                foreach (var b in hotkeyManagersettings.Bindings)
                {
                    // Seeds the list from bindings already present; OnItemAdded ignores the index
                    // and always appends.
                    OnItemAdded(b, hotkeyManagersettings.Bindings.IndexOf(b));
                }

                // Routes later adds, removes and moves in the settings bindings to the three
                // handlers below.
                helper = new DelegateCollectionSubscriptionHelper<HotkeyBindingItem>(hotkeyManagersettings.Bindings, hotkeyManagersettings.Bindings, OnItemAdded, OnItemRemoved, OnItemMoved, false);

                // Re-raises the HotkeyBindings change on any change to the settings collection, in
                // addition to the per-item handlers.
                hotkeyManagersettings.Bindings.CollectionChanged += OnBindingsCollectionChanged;
            }

            AddNewHotkeyCommand = new ActionCommand(AddNewHotkey);
        }

        public virtual IDestinationsProvider DestinationsProvider { get; set; }

        /// <summary>
        /// Looks up the view model wrapping item by Equals and moves it to the end of
        /// HotkeyBindings. newindex is not used, so a binding moved from position 3 to 0 still ends
        /// up last. A binding without a view model is ignored.
        /// </summary>
        private void OnItemMoved(HotkeyBindingItem item, int oldindex, int newindex)
        {
            UIControlMultithreadingUpdates.ExecuteInUIThread(dispatcher, delegate()
                                                                         {
                                                                             HotkeyBindingItemViewModel itemViewmodel = null;
                                                                             foreach (var hotkeyBindingItemViewModel in HotkeyBindings)
                                                                             {
                                                                                 if (hotkeyBindingItemViewModel.HotkeyBindingItem.Equals(item))
                                                                                 {
                                                                                     itemViewmodel = hotkeyBindingItemViewModel;
                                                                                     break;
                                                                                 }
                                                                             }
                                                                             if (itemViewmodel != null)
                                                                             {
                                                                                 HotkeyBindings.Remove(itemViewmodel);
                                                                                 HotkeyBindings.Add(itemViewmodel);
                                                                             }
                                                                         });
        }

        /// <summary>
        /// Finds the view model for the removed binding, takes it out of the list and disposes it.
        /// A removed binding that never got a view model, such as one with non-order parameters, is
        /// a no-op.
        /// </summary>
        private void OnItemRemoved(HotkeyBindingItem item, int oldindex)
        {
            UIControlMultithreadingUpdates.ExecuteInUIThread(dispatcher, delegate()
                                              {
                                                  HotkeyBindingItemViewModel itemViewmodel = null;
                                                  foreach (var hotkeyBindingItemViewModel in HotkeyBindings)
                                                  {
                                                      if (hotkeyBindingItemViewModel.HotkeyBindingItem.Equals(item))
                                                      {
                                                          itemViewmodel = hotkeyBindingItemViewModel;
                                                          break;
                                                      }
                                                  }

                                                  if (itemViewmodel != null)
                                                  {
                                                      HotkeyBindings.Remove(itemViewmodel);
                                                      itemViewmodel.Dispose();
                                                  }
                                              });
        }

        private void OnItemAdded(HotkeyBindingItem item, int index)
        {
            UIControlMultithreadingUpdates.ExecuteInUIThread(dispatcher, delegate()
            {
                // Only bindings carrying OrderCommandParameters appear on this tab; others are
                // skipped here and therefore also skipped on remove and move.
                if (!(item.CommandParameters is OrderCommandParameters))
                {
                    return;
                }
                // Built through the proxy creator, with the binding and the settings as
                // constructor arguments, and appended regardless of index.
                var viewModel = AutoNotifyPropertyChangedProxyCreator.Instance.Create<HotkeyBindingItemViewModel>(new object[] { item, hotkeyManagersettings });
                HotkeyBindings.Add(viewModel);
                
            });
        }

        public void Detach()
        {
            // Throws if Attach was never called or was given null settings, since helper is only
            // created in that branch.
            helper.Dispose();
        }

      

        /// <summary>
        /// Builds an enabled SendOrder binding with empty order parameters and no bound events, and
        /// adds it only to the settings collection. Its view model comes from the add handler
        /// registered in Attach. Needs Attach with non-null settings first.
        /// </summary>
        private void AddNewHotkey()
        {
            var item = new HotkeyBindingItem();
            item.CommandId = "SendOrder";
            item.Enabled = HotkeyBindingEnabledState.Enabled;
            item.CommandParameters = new OrderCommandParameters();
            item.BoundEvents = new ObservableCollection<Framework.Hotkeys.Events.IEvent>();
            hotkeyManagersettings.Bindings.Add(item);

        }

       

        private void OnBindingsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged(() => HotkeyBindings);
        }
    }
}
