/*
 * View model for one command bound through a single binding item from the hotkey settings. The
 * public constructor takes the first binding in settings whose CommandId matches the command. If
 * none matches, it passes createIfNotFound as false, so it gets a ShadowHotkeyBindingItem over the
 * command and settings and adds nothing to the settings. The chosen item goes to the base class
 * and is also kept here so Dispose can dispose it.
 */
using System;
using System.Collections.ObjectModel;
using Jalvivex.ClientTerminal.Framework.Hotkeys;
using Jalvivex.ClientTerminal.Framework.Hotkeys.Commands;
using Jalvivex.ClientTerminal.Framework.Hotkeys.Conflicts;
using Jalvivex.ClientTerminal.Framework.Hotkeys.Events;
using System.Windows.Threading;

namespace Jalvivex.ClientTerminal.Part.Hotkeys
{
    public class ParameterlessBindingViewModel : CommandBindingViewModelBase
    {
        private readonly IHotkeyBindingItem binding;

        static private IHotkeyBindingItem FindFirstBindingItem(IEventCommand command, HotkeyManagerSettings settings, bool createIfNotFound)
        {
            IHotkeyBindingItem result = null;

            var bindings = settings.Bindings;
            // The first match wins; later bindings with the same CommandId are ignored.
            foreach (var hotkeyBindingItem in bindings)
            {
                if (hotkeyBindingItem.CommandId == command.CommandId)
                {
                    result = hotkeyBindingItem;
                    break;
                }
            }

            if (result == null)
            {
                if (createIfNotFound)
                {
                    // When creation is requested, a disabled item with an empty event list and
                    // null parameters is appended directly to settings.Bindings.
                    var bindingItem = new HotkeyBindingItem
                        {
#pragma warning disable 612
                            BoundEvents = new ObservableCollection<IEvent>(),
#pragma warning restore 612
                            CommandId = command.CommandId,
                            CommandParameters = null,
                            Enabled = HotkeyBindingEnabledState.Disabled,
                        };

                    result = bindingItem;
                    bindings.Add(bindingItem);
                }
                else
                {
                    result = new ShadowHotkeyBindingItem(command, settings);
                }
            }

            return result;
        }

        public ParameterlessBindingViewModel(IEventCommand command, HotkeyManagerSettings settings, IHotkeyConflictService conflictService, DispatcherObject disp) : this(command, FindFirstBindingItem(command, settings, false), conflictService, disp)
        {
        }

        private ParameterlessBindingViewModel(IEventCommand command, IHotkeyBindingItem binding, IHotkeyConflictService conflictService, DispatcherObject disp) : base(command, binding, conflictService, disp)
        {
            this.binding = binding;
        }

        public override void Dispose()
        {
            // Base disposal runs first; the binding item is disposed afterwards only if it
            // implements IDisposable.
            base.Dispose();
            if (binding is IDisposable)
                (binding as IDisposable).Dispose();
        }
    }

}
