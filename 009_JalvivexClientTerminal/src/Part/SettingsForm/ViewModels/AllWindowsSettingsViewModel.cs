/*
 * Binds the window-wide behaviour options to a CloseMinimizeManagerSettings object: minimizing,
 * bringing up, grid snapping, mouse dragging, drag modifiers and theme. Every property reads from
 * and writes to the attached settings. Before Attach, getters return false or the Dark theme and
 * setters do nothing. Attach subscribes to the settings' PropertyChanged, so any change, made here
 * or elsewhere, raises notifications for all eight properties. The first settings attached are
 * snapshotted so that Revert can restore them.
 */
using System;
using System.Windows.Input;
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Jalvivex.ClientTerminal.Framework.Manager.Views;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Wpf.Themes;
using Jalvivex.Common.Utils;
using Jalvivex.Config.Reader.Impl.Base;
using Castle.Core;

namespace Jalvivex.ClientTerminal.Part.SettingsForm.ViewModels
{
	[Interceptor(typeof (AutoNotifyPropertyChangedInterceptor))]
	public abstract class AllWindowsSettingsViewModel : AutoNotifyBaseClass
	{
		private CloseMinimizeManagerSettings settings;
		/// <summary>
		/// Taken on the first Attach only; later Attach calls keep it, so Revert writes the first
		/// settings' values onto whichever settings are attached now.
		/// </summary>
		private ISettingsSnapshot defaultSettings;

		public virtual bool AutoMinimize
		{
			get { return settings != null ? settings.MinimizeAllWindows : false; }
			set
			{
				if (settings == null) return;
				settings.MinimizeAllWindows = value;
			}
		}

		public virtual bool AutoBringUp
		{
			get { return settings != null ? settings.BringUpAllWindowsOnActivation : false; }
			set
			{
				if (settings == null) return;
				settings.BringUpAllWindowsOnActivation = value;
			}
		}

		public virtual bool SnapToGrid
		{
			get { return settings != null ? settings.SnapWindowsToGrid : false; }
			set
			{
				if (settings == null) return;
				settings.SnapWindowsToGrid = value;
			}
		}

		public virtual bool DragEnabled
		{
			get { return settings != null ? settings.MoveWindowsWithMouse : false; }
			set
			{
				if (settings == null) return;
				settings.MoveWindowsWithMouse = value;
			}
		}

		public virtual bool DragShiftRequired
		{
			// Each of the three drag modifier flags is one bit of GridStickingIgnoreModifiers.
			get { return settings != null ? (settings.GridStickingIgnoreModifiers & ModifierKeys.Shift) == ModifierKeys.Shift : false; }
			set
			{
				if (settings == null) return;
				// Rebuilds the whole mask from this new value and the other two current flags; for
				// example, with Control already set, setting Shift to true writes Shift|Control.
				settings.GridStickingIgnoreModifiers = GetModifiers(value, DragControlRequired, DragAltRequired);
			}
		}

		public virtual bool DragControlRequired
		{
			get { return settings != null ? (settings.GridStickingIgnoreModifiers & ModifierKeys.Control) == ModifierKeys.Control : false; }
			set
			{
				if (settings == null) return;
				settings.GridStickingIgnoreModifiers = GetModifiers(DragShiftRequired, value, DragAltRequired);
			}
		}

		public virtual bool DragAltRequired
		{
			get { return settings != null ? (settings.GridStickingIgnoreModifiers & ModifierKeys.Alt) == ModifierKeys.Alt : false; }
			set
			{
				if (settings == null) return;
				settings.GridStickingIgnoreModifiers = GetModifiers(DragShiftRequired, DragControlRequired, value);
			}
		}

		public virtual JalvivexTheme CurrentTheme
		{
			get { return settings != null ? settings.CurrentTheme : JalvivexTheme.Dark; }
			set
			{
				if (settings == null) return;

				settings.CurrentTheme = value;
			}
		}

		public void Attach(ISettings settings)
		{
			var actualSettings = settings as CloseMinimizeManagerSettings;

			if (actualSettings == null)
				throw new InvalidOperationException(GetType() + " only accepts CloseMinimizeManagerSettings");


			if (this.settings == null)
			{
				defaultSettings = SettingsSnapshot.Get(settings);
			}
			else
			{
				// Unsubscribes from the previous settings so their changes no longer raise
				// notifications here.
				this.settings.PropertyChanged -= OnSettingsPropertyChanged;
			}

			this.settings = actualSettings;
			this.settings.PropertyChanged += OnSettingsPropertyChanged;

			// Raises notifications at once so bound controls pick up the new object's values.
			UpdateProperties();
		}

		public void Revert()
		{
			defaultSettings.Apply(settings);
		}

		private void OnSettingsPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			UpdateProperties();
		}

		/// <summary>
		/// Maps three flags to a ModifierKeys mask; all false gives ModifierKeys.None.
		/// </summary>
		private ModifierKeys GetModifiers(bool shift, bool control, bool alt)
		{
			var value = ModifierKeys.None;

			if (shift) value |= ModifierKeys.Shift;
			if (control) value |= ModifierKeys.Control;
			if (alt) value |= ModifierKeys.Alt;

			return value;
		}

		private void UpdateProperties()
		{
			RaisePropertyChanged("AutoMinimize");
			RaisePropertyChanged("AutoBringUp");
			RaisePropertyChanged("SnapToGrid");
			RaisePropertyChanged("DragEnabled");
			RaisePropertyChanged("DragShiftRequired");
			RaisePropertyChanged("DragControlRequired");
			RaisePropertyChanged("DragAltRequired");
			RaisePropertyChanged("CurrentTheme");
		}
	}
}
