/*
 * Wraps one HotkeyBindingItem for display. Its enabled state is mapped to a bool, and a command
 * removes the item from the hotkey manager settings' bindings. It listens to the item's
 * PropertyChanged until Dispose and forwards only Enabled changes.
 */
using System;
using System.Windows.Input;
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Jalvivex.ClientTerminal.Framework.Hotkeys;
using Jalvivex.Common.Utils;
using Castle.Core;
using SciChart.Charting.Common.Helpers;

namespace Jalvivex.ClientTerminal.Part.SettingsForm.ViewModels
{
	[Interceptor(typeof(AutoNotifyPropertyChangedInterceptor))]
	public abstract class HotkeyBindingItemViewModel : AutoNotifyBaseClass, IDisposable
	{
		private readonly HotkeyBindingItem bindingItem;
		private readonly HotkeyManagerSettings settings;

		protected HotkeyBindingItemViewModel(HotkeyBindingItem item, HotkeyManagerSettings settings)
		{
			bindingItem = item;
			this.settings = settings;

			// With a null item no handler is attached and RemoveHotkeyCommand stays null.
			if (bindingItem == null)
			{
				return;
			}

			bindingItem.PropertyChanged += OnItemPropertyChanged;
			RemoveHotkeyCommand = new ActionCommand(RemoveHotkey);
		}

		private void RemoveHotkey()
		{
			settings.Bindings.Remove(bindingItem);
		}

		public ICommand RemoveHotkeyCommand { get; set; }

		public virtual void Dispose()
		{
			if (bindingItem == null)
			{
				return;
			}

			bindingItem.PropertyChanged -= OnItemPropertyChanged;
		}


		private void OnItemPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			// Compares against the name of the item's Enabled property, so a rename of that
			// property is followed here.
			if (e.PropertyName == Property.NameOf<HotkeyBindingEnabledState>(() => bindingItem.Enabled))
			{
				RaisePropertyChanged(() => Enabled);
			}
		}

		public virtual bool Enabled
		{
			// Any state other than Disabled, such as Conflicted, reads as true.
			get { return bindingItem.Enabled != HotkeyBindingEnabledState.Disabled; }
			// Turning on always sets Enabled, so a previous Conflicted state is not
			// restored.
			set { bindingItem.Enabled = value ? HotkeyBindingEnabledState.Enabled : HotkeyBindingEnabledState.Disabled; }
		}

		public virtual HotkeyBindingItem HotkeyBindingItem
		{
			get { return bindingItem; }
		}

		public virtual string CommandId
		{
			get { return bindingItem.CommandId; }
		}
	}
}
