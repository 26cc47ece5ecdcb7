/*
 * Edits the OrderCommandParameters of one HotkeyBindingItem and keeps the UI state that depends on
 * them consistent. SetNewParameters must be called to attach an item. It moves the PropertyChanged
 * subscription to the new parameters, subscribes to the item's BoundEvents collection, and
 * recomputes the price-field flags and header texts. After that, OnParametersPropertyChanged keeps
 * paired settings aligned (quantity with display quantity, limit price source with stop price
 * source) and refreshes enablement and headers on each parameter change. HotkeyEvent and
 * MouseClickEvent read and write the first event of their type inside the shared BoundEvents list.
 * Dispose detaches both handlers.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Threading;
using Jalvivex.ClientTerminal.Framework;
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Jalvivex.ClientTerminal.Framework.Hotkeys;
using Jalvivex.ClientTerminal.Framework.Hotkeys.Events;
using Jalvivex.Common.Utils;
using Castle.Core;

namespace Jalvivex.ClientTerminal.Part.HotkeyCommands.Order
{
    [Interceptor(typeof(AutoNotifyPropertyChangedInterceptor))]
    public abstract class OrderCommandParametersEditorViewModel : AutoNotifyBaseClass
    {
        /// <summary>
        /// Dispatcher object passed to ExecuteInUIThread when BoundEvents changes, so
        /// collection-change notifications are raised through it.
        /// </summary>
        private readonly DispatcherObject dispatcher;

        protected OrderCommandParametersEditorViewModel(DispatcherObject disp)
        {
            dispatcher = disp;
        }

        public virtual bool IsPriceEnabled { get; set; }

        public virtual bool IsStopPriceEnabled { get; set; }

        public virtual bool ShowAsButton { get; set; }

        /// <summary>
        /// Reads the first HotkeyEvent in BoundEvents, or null when there is no item, no collection
        /// or no such event. The setter replaces that first hotkey in place, or appends the value
        /// when there is none, so one set adds at most one entry. It needs BindingItem and
        /// BoundEvents to be non-null, which SetNewParameters ensures for a non-null item.
        /// </summary>
        public virtual HotkeyEvent? HotkeyEvent
        {
            get
            {
                if (BindingItem == null || BindingItem.BoundEvents == null)
                    return null;
                var hotkeys = BindingItem.BoundEvents.Where(e => e is HotkeyEvent).ToList();
                if (hotkeys.Count == 0)
                    return null;
                return (HotkeyEvent)hotkeys[0];
            }
            set
            {
                bool updated = false;
                for (int i = 0; i < BindingItem.BoundEvents.Count; i++)
                {
                    if (BindingItem.BoundEvents[i] is HotkeyEvent)
                    {
                        BindingItem.BoundEvents[i] = value;
                        updated = true;
                        break;
                    }
                }

                if (!updated)
                    BindingItem.BoundEvents.Add(value);

                // The friendly name is computed from HotkeyEvent, so it is announced here.
                // HotkeyEvent itself is re-announced by OnCollectionChanged, because the replace
                // or add raises CollectionChanged on the observable collection.
                this.RaisePropertyChanged(() => HotkeyUserFriendlyName);
            }
        }

        public string HotkeyUserFriendlyName => HotkeyEvent?.UserFriendlyName;

        public virtual ObservableCollection<OrderCommandSide> Sides { get; set; }

        /// <summary>
        /// True only when no setting depends on a clicked price level: the side is neither
        /// ClickedLevel nor OppositeLevel, and neither price source is ClickedLevel. For example,
        /// setting LimitPriceSource to ClickedLevel makes this false, so the binding can then only
        /// be given a mouse click.
        /// </summary>
        public virtual bool IsHotKeyEditorEnabled => Parameters != null && Parameters.Side != OrderCommandSide.ClickedLevel
                                                                       && Parameters.Side != OrderCommandSide.OppositeLevel
                                                                       && Parameters.LimitPriceSource != PriceSource.ClickedLevel
                                                                       && Parameters.StopPriceSource != PriceSource.ClickedLevel;

        /// <summary>
        /// The complement of IsHotKeyEditorEnabled while Parameters exists; with no Parameters,
        /// both editors are disabled.
        /// </summary>
        public virtual bool IsMouseClickEditorEnabled => Parameters != null && !IsHotKeyEditorEnabled;

        /// <summary>
        /// Uses the same first-of-type lookup and replace-or-append logic as HotkeyEvent, applied
        /// to MouseClickEvent entries in the shared BoundEvents list.
        /// </summary>
        public virtual MouseClickEvent MouseClickEvent
        {
            get
            {
                if (BindingItem == null || BindingItem.BoundEvents == null)
                    return null;
                var clicks = BindingItem.BoundEvents.Where(e => e is MouseClickEvent).ToList();
                if (clicks.Count == 0)
                    return null;
                return (MouseClickEvent)clicks[0];
            }
            set
            {
                bool updated = false;
                for (int i = 0; i < BindingItem.BoundEvents.Count; i++)
                {
                    if (BindingItem.BoundEvents[i] is MouseClickEvent)
                    {
                        BindingItem.BoundEvents[i] = value;
                        updated = true;
                        break;
                    }
                }

                if (!updated)
                    BindingItem.BoundEvents.Add(value);

                this.RaisePropertyChanged(() => MouseClickUserFriendlyName);
            }
        }

        public string MouseClickUserFriendlyName => MouseClickEvent?.UserFriendlyName;

        public virtual string ErrorDescription { get; set; }

        public virtual OrderCommandParameters Parameters { get; set; }

        public virtual HotkeyBindingItem BindingItem { get; set; }

        public virtual string SideText { get; set; }

        public virtual string QtyText { get; set; }

        public virtual string OrderTypeText { get; set; }

        public virtual string DestinationText { get; set; }

        /// <summary>
        /// Attaches a new binding item, or detaches with null. The old Parameters subscription is
        /// removed before Parameters is replaced; otherwise the previous object would keep driving
        /// this editor. Parameters becomes null when the item's CommandParameters is not an
        /// OrderCommandParameters, and then the price flags and header texts keep their previous
        /// values because both helpers return early.
        /// </summary>
        public void SetNewParameters(HotkeyBindingItem newParameters)
        {
            Sides = new ObservableCollection<OrderCommandSide>((OrderCommandSide[])Enum.GetValues(typeof(OrderCommandSide)));

            if (Parameters != null)
                Parameters.PropertyChanged -= OnParametersPropertyChanged;

            Parameters = newParameters?.CommandParameters as OrderCommandParameters;
            BindingItem = newParameters;
            SetPriceFieldsAvailability();

            if (Parameters != null)
                Parameters.PropertyChanged += OnParametersPropertyChanged;

            SetHeaderText();

            if (BindingItem == null)
                return;
            // An empty collection is created when missing, so the event getters, the setters and
            // the CollectionChanged subscription all have a list to work on.
            if (BindingItem.BoundEvents == null)
                BindingItem.BoundEvents = new ObservableCollection<IEvent>();
            BindingItem.BoundEvents.CollectionChanged += OnCollectionChanged;

            // Item and parameters were both replaced, so every event-derived and enablement
            // property is announced at once.
            this.RaisePropertyChanged(() => HotkeyEvent);
            this.RaisePropertyChanged(() => MouseClickEvent);
            this.RaisePropertyChanged(() => IsMouseClickEditorEnabled);
            this.RaisePropertyChanged(() => IsHotKeyEditorEnabled);
        }

        /// <summary>
        /// Builds short header labels, leaving a label empty when its value is Current (and, for
        /// quantity, also Default). For example, Side ClickedLevel gives SideText "ClickedLevel",
        /// and QuantitySource FixedQuantity with FixedQuantity 100 gives QtyText "100".
        /// </summary>
        private void SetHeaderText()
        {
            if (Parameters == null)
                return;
            SideText = Parameters.Side == OrderCommandSide.Current
                           ? string.Empty
                           : Parameters.Side.ToString();
            OrderTypeText = Parameters.OrderType == OrderCommandType.Current
                                ? string.Empty
                                : Parameters.OrderType.ToString();

            QtyText = Parameters.QuantitySource == QuantitySource.Current ||
                      Parameters.QuantitySource == QuantitySource.Default
                          ? string.Empty
                          : Parameters.FixedQuantity.ToString();

            DestinationText = Parameters.DestinationSource == DestinationSource.Current
                                  ? String.Empty
                                  : Parameters.FixedDestination;
        }

        /// <summary>
        /// Re-announces both event properties whenever BoundEvents changes, through
        /// ExecuteInUIThread with the stored dispatcher object. This covers changes made by the
        /// setters above as well as by any other holder of the collection.
        /// </summary>
        private void OnCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            UIControlMultithreadingUpdates.ExecuteInUIThread(dispatcher, () =>
            {
                this.RaisePropertyChanged(() => HotkeyEvent);
                this.RaisePropertyChanged(() => MouseClickEvent);
            });
        }

        /// <summary>
        /// Maps the order type to the price inputs that apply: the limit types (Limit, LimitOnOpen,
        /// LimitOnClose) use only the price, Stop uses only the stop price, StopLimit uses both,
        /// and every other type uses neither.
        /// </summary>
        private void SetPriceFieldsAvailability()
        {
            if (Parameters == null)
                return;

            switch (Parameters.OrderType)
            {
                case OrderCommandType.Limit:
                case OrderCommandType.LimitOnOpen:
                case OrderCommandType.LimitOnClose:
                    IsPriceEnabled = true;
                    IsStopPriceEnabled = false;
                    break;
                case OrderCommandType.Stop:
                    IsPriceEnabled = false;
                    IsStopPriceEnabled = true;
                    break;
                case OrderCommandType.StopLimit:
                    IsPriceEnabled = true;
                    IsStopPriceEnabled = true;
                    break;
                default:
                    IsPriceEnabled = false;
                    IsStopPriceEnabled = false;
                    break;
            }
        }

        /// <summary>
        /// Detaches the handlers that SetNewParameters added; the BindingItem branch reads
        /// BoundEvents, which SetNewParameters made non-null when it attached the item.
        /// </summary>
        public void Dispose()
        {
            if (Parameters != null)
                Parameters.PropertyChanged -= OnParametersPropertyChanged;
            if (BindingItem != null)
                BindingItem.BoundEvents.CollectionChanged -= OnCollectionChanged;
        }

        /// <summary>
        /// Keeps paired parameters consistent after one of them changes. Assignments made here may
        /// raise PropertyChanged again and re-enter this method. Each branch writes only when its
        /// pair is inconsistent, so a re-entered call finds nothing to change and stops.
        /// </summary>
        private void OnParametersPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == Property.NameOf(() => Parameters.QuantitySource))
            {
                // Quantity and display quantity sources move together between Current and
                // FixedQuantity. Switching QuantitySource to FixedQuantity while the display
                // source is Current first copies FixedQuantity (say 100) into
                // FixedDisplayQuantity, and only then flips the display source, so a re-entered
                // call already sees both values set.
                if (Parameters.QuantitySource == QuantitySource.Current
                    && Parameters.DisplayQuantitySource == QuantitySource.FixedQuantity)
                    Parameters.DisplayQuantitySource = QuantitySource.Current;
                else if (Parameters.QuantitySource == QuantitySource.FixedQuantity
                         && Parameters.DisplayQuantitySource == QuantitySource.Current)
                {
                    Parameters.FixedDisplayQuantity = Parameters.FixedQuantity;
                    Parameters.DisplayQuantitySource = QuantitySource.FixedQuantity;
                }
            }
            else if (e.PropertyName == Property.NameOf(() => Parameters.DisplayQuantitySource))
            {
                if (Parameters.DisplayQuantitySource == QuantitySource.Current
                    && Parameters.QuantitySource == QuantitySource.FixedQuantity)
                    Parameters.QuantitySource = QuantitySource.Current;
                else if (Parameters.DisplayQuantitySource == QuantitySource.FixedQuantity
                         && Parameters.QuantitySource == QuantitySource.Current)
                {
                    Parameters.FixedQuantity = Parameters.FixedDisplayQuantity;
                    Parameters.QuantitySource = QuantitySource.FixedQuantity;
                }
            }
            else if (e.PropertyName == Property.NameOf(() => Parameters.LimitPriceSource))
            {
                // Limit and stop price sources are kept either both Current or both non-Current.
                // When the limit source leaves Current while the stop source is still Current, the
                // stop source and stop increment copy the limit's; the stop-source branch below
                // mirrors this.
                if (Parameters.LimitPriceSource == PriceSource.Current
                    && Parameters.StopPriceSource != PriceSource.Current)
                    Parameters.StopPriceSource = PriceSource.Current;
                else if (Parameters.LimitPriceSource != PriceSource.Current
                         && Parameters.StopPriceSource == PriceSource.Current)
                {
                    Parameters.StopPriceIncrement = Parameters.LimitPriceIncrement;
                    Parameters.StopPriceSource = Parameters.LimitPriceSource;
                }
            }
            else if (e.PropertyName == Property.NameOf(() => Parameters.StopPriceSource))
            {
                if (Parameters.StopPriceSource == PriceSource.Current
                    && Parameters.LimitPriceSource != PriceSource.Current)
                    Parameters.LimitPriceSource = PriceSource.Current;
                else if (Parameters.StopPriceSource != PriceSource.Current
                         && Parameters.LimitPriceSource == PriceSource.Current)
                {
                    Parameters.LimitPriceIncrement = Parameters.StopPriceIncrement;
                    Parameters.LimitPriceSource = Parameters.StopPriceSource;
                }
            }
            else if (e.PropertyName == Property.NameOf(() => Parameters.FixedQuantity))
            {
                // Display quantity follows every change of FixedQuantity; for example, changing it
                // from 100 to 200 sets the display quantity to 200.
                if (Parameters.FixedDisplayQuantity != Parameters.FixedQuantity)
                    Parameters.FixedDisplayQuantity = Parameters.FixedQuantity;
            }
            else if (e.PropertyName == Property.NameOf(() => Parameters.FixedDisplayQuantity))
            {
                // Display quantity is capped at FixedQuantity: with FixedQuantity 100, setting it
                // to 300 stores 100.
                if (Parameters.FixedDisplayQuantity > Parameters.FixedQuantity)
                    Parameters.FixedDisplayQuantity = Parameters.FixedQuantity;
            }
            else if (e.PropertyName == Property.NameOf(() => Parameters.OrderType))
            {
                SetPriceFieldsAvailability();
            }

            // Runs for every parameter change, whichever branch matched, because the side, price
            // sources and header fields may all have changed.
            this.RaisePropertyChanged(() => IsMouseClickEditorEnabled);
            this.RaisePropertyChanged(() => IsHotKeyEditorEnabled);
            SetHeaderText();
        }
    }
}
