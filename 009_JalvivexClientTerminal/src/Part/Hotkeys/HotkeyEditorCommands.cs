using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using Jalvivex.ClientTerminal.Framework.Hotkeys;
using Jalvivex.ClientTerminal.Framework.Hotkeys.Commands;
using Jalvivex.ClientTerminal.Framework.Hotkeys.Events;

namespace Jalvivex.ClientTerminal.Part.Hotkeys
{
    /// <summary>
    /// Base of the hotkey editor's commands: a Freezable, so that in XAML it takes the editor's view model
    /// from the element that holds it.
    /// </summary>
    public abstract class HotkeyEditorCommandBase : Freezable, ICommand, IDisposable
    {
        public static readonly DependencyProperty ViewModelProperty = DependencyProperty.Register(
            nameof(ViewModel), typeof(HotkeyEditorViewModel), typeof(HotkeyEditorCommandBase));

        public HotkeyEditorViewModel ViewModel
        {
            get => (HotkeyEditorViewModel)GetValue(ViewModelProperty);
            set => SetValue(ViewModelProperty, value);
        }

        public event EventHandler CanExecuteChanged
        {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }

        public virtual bool CanExecute(object parameter) => ViewModel != null;

        public abstract void Execute(object parameter);

        protected override Freezable CreateInstanceCore() => (Freezable)Activator.CreateInstance(GetType());

        public virtual void Dispose()
        {
            ClearValue(ViewModelProperty);
        }
    }

    /// <summary>
    /// Adds a binding of the command with parameters given as the parameter (an ICommandViewModel), disabled, with default parameters.
    /// </summary>
    public class AddNewBindingCommand : HotkeyEditorCommandBase
    {
        public override void Execute(object parameter)
        {
            var command = (parameter as ICommandViewModel)?.EventCommand;
            if (command == null || ViewModel == null)
                return;

            ViewModel.ManagerSettings.Bindings.Add(new HotkeyBindingItem
            {
#pragma warning disable 612
                BoundEvents = new ObservableCollection<IEvent>(),
#pragma warning restore 612
                CommandId = command.CommandId,
                CommandParameters = (ICommandParameters)Activator.CreateInstance(command.ParametersType),
                Enabled = HotkeyBindingEnabledState.Disabled,
            });
        }
    }

    /// <summary>
    /// Removes the selected binding; only bindings with parameters are items of their own that can go.
    /// </summary>
    public class RemoveSelectedBindingCommand : HotkeyEditorCommandBase
    {
        public override bool CanExecute(object parameter) => ViewModel?.SelectedBinding != null && ViewModel.SelectedBinding.RequiresParameters;

        public override void Execute(object parameter)
        {
            if (CanExecute(parameter) && ViewModel.SelectedBinding.BindingItem is HotkeyBindingItem item)
                ViewModel.ManagerSettings.Bindings.Remove(item);
        }
    }

    /// <summary>
    /// Adds a new event of the type given as the parameter (an EventTypeViewModel) to the selected binding.
    /// </summary>
    public class AddNewEventCommand : HotkeyEditorCommandBase
    {
        public override bool CanExecute(object parameter) => ViewModel?.SelectedBinding != null;

        public override void Execute(object parameter)
        {
            var eventType = (parameter as EventTypeViewModel)?.EventType;
            var binding = ViewModel?.SelectedBinding;
            if (eventType == null || binding == null)
                return;

            if (binding.Events == null)
                binding.Events = new ObservableCollection<IEvent>();
            binding.Events.Add((IEvent)Activator.CreateInstance(eventType));
        }
    }
}
