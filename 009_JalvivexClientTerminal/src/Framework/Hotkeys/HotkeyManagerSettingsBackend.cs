/*
 * Stores hotkey settings data: the binding list and a BindingsHasValue flag that
 * HotkeyManagerSettings reads and writes through its wrapper. A new backend starts with seven
 * enabled default bindings, each mapping one key chord to one command id.
 */
using Jalvivex.ClientTerminal.Framework.Hotkeys.Events;
using Jalvivex.ClientTerminal.Framework.Settings;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Forms;
using Jalvivex.ClientTerminal.Framework.Settings.Collection;
using Shtirlitz;
using IEvent = Jalvivex.ClientTerminal.Framework.Hotkeys.Events.IEvent;

namespace Jalvivex.ClientTerminal.Framework.Hotkeys
{
    [FrontendSettingsType(typeof(HotkeyManagerSettings))]
    public class HotkeyManagerSettingsBackend : AbstractSettingsBackend, IHotkeyManagerSettingsBackend
    {
        /// <summary>
        /// The field initializer runs per instance, so every backend gets its own list, items and
        /// BoundEvents collections, and editing one does not touch another. Each chord ORs a key
        /// with modifier flags. Every default includes Alt; all but the first add Control, and the
        /// last five also add Shift.
        /// </summary>
        protected List<HotkeyBindingItem> bindings = new List<HotkeyBindingItem>
        {
            new HotkeyBindingItem
            {
                BoundEvents = new ObservableCollection<IEvent> { new HotkeyEvent(Keys.X | Keys.Alt) },
                CommandId = "ExitApplication",
                Enabled = HotkeyBindingEnabledState.Enabled
            },
            new HotkeyBindingItem
            {
                BoundEvents = new ObservableCollection<IEvent> { new HotkeyEvent(Keys.X | Keys.Control | Keys.Alt) },
                CommandId = "CloseWindow",
                Enabled = HotkeyBindingEnabledState.Enabled
            },
            new HotkeyBindingItem
            {
                BoundEvents = new ObservableCollection<IEvent> { new HotkeyEvent(Keys.X | Keys.Shift | Keys.Control | Keys.Alt) },
                CommandId = "ThrowException",
                Enabled = HotkeyBindingEnabledState.Enabled
            },
            new HotkeyBindingItem
            {
                BoundEvents = new ObservableCollection<IEvent> { new HotkeyEvent(Keys.N | Keys.Shift | Keys.Control | Keys.Alt) },
                CommandId = "DuplicateWindow",
                Enabled = HotkeyBindingEnabledState.Enabled
            },
            new HotkeyBindingItem
            {
                BoundEvents = new ObservableCollection<IEvent> { new HotkeyEvent(Keys.U | Keys.Shift | Keys.Control | Keys.Alt) },
                CommandId = "EndUILoop",
                Enabled = HotkeyBindingEnabledState.Enabled
            },
            new HotkeyBindingItem
            {
                BoundEvents = new ObservableCollection<IEvent> { new HotkeyEvent(Keys.A | Keys.Shift | Keys.Control | Keys.Alt) },
                CommandId = "AbortThread",
                Enabled = HotkeyBindingEnabledState.Enabled
            },
            new HotkeyBindingItem
            {
                BoundEvents = new ObservableCollection<IEvent> { new HotkeyEvent(Keys.Escape | Keys.Shift | Keys.Control | Keys.Alt) },
                CommandId = "OpenWindowDispatcher",
                Enabled = HotkeyBindingEnabledState.Enabled
            }
        };
        public List<HotkeyBindingItem> Bindings { get { return this.bindings; } set { this.bindings = value; } }
        /// <summary>
        /// Starts false, and setting Bindings does not change it; the installer sets it true for
        /// its hardcoded defaults.
        /// </summary>
        public bool BindingsHasValue { get; set; }
    }
}
