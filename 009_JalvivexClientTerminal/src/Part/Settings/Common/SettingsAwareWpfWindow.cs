/*
 * Keeps a WPF window's position, size and state in sync with a window-position settings object in
 * both directions. Location, size and window-state changes call StoreSettings, which writes the
 * window into the settings. A PropertyChanged event from the settings calls ApplySettings, which
 * pushes the settings back onto the window. The storingSettings and applyingSettings flags stop
 * each direction from re-triggering the other, and both directions wait until WasShownBefore is
 * true. Dispose detaches the dispatcher-shutdown and settings handlers, and it runs when the
 * window closes or its dispatcher finishes shutting down.
 */
using System;
using System.ComponentModel;
using System.Windows;
using Jalvivex.ClientTerminal.Framework.Manager.Views.Wpf;
using Jalvivex.ClientTerminal.Framework.Settings.Library;
using JetBrains.Annotations;

namespace Jalvivex.ClientTerminal.Part.Settings.Common
{
	public class SettingsAwareWpfWindow : WpfViewMovableWithMouse, ISettingsAwareForm, IDisposable
	{
		private IWindowPositionSettingsFrontend settings;

		[NotNull]
		public IWindowPositionSettingsFrontend WindowSettings { get { return settings; } }

		static SettingsAwareWpfWindow()
		{
			// Every WindowState change on this type is routed to OnWindowStateChanged, so that a
			// maximize or minimize is stored like a move or resize.
			WindowStateProperty.OverrideMetadata(typeof (SettingsAwareWpfWindow),
				new FrameworkPropertyMetadata(OnWindowStateChanged));
		}

		// We enqueue our disposal on the Dispatcher Shutdown
		// to be sure we dispose on the same thread as the windows was created!
		public SettingsAwareWpfWindow()
		{
			SizeChanged += OnSizeChanged;
			Dispatcher.ShutdownFinished += DispatcherOnShutdownFinished;
		}

		private void DispatcherOnShutdownFinished(object sender, EventArgs eventArgs)
		{
			Dispose();
		}

		/// <summary>
		/// While one direction is running, the other is skipped. Storing can raise settings
		/// PropertyChanged, and applying can move or resize the window, so without these flags each
		/// would loop back into the other.
		/// </summary>
		private bool storingSettings, applyingSettings;

		public void StoreSettings()
		{
			if(DesignerProperties.GetIsInDesignMode(this))
				return;
			if(WasShownBefore && !applyingSettings)
			{
				storingSettings = true;
				this.StoreWindowSettingsTo(settings);
				storingSettings = false;
			}
		}

		public void ApplySettings(IWindowPositionSettingsFrontend settings)
		{
			// The old instance is unsubscribed first so it stops driving this window. When the
			// same instance is passed again, it is removed and re-added, which leaves exactly one
			// subscription.
			if (this.settings != null)
				this.settings.PropertyChanged -= OnSettingsPropertyChanged;
			this.settings = settings;
			settings.PropertyChanged += OnSettingsPropertyChanged;
			if(WasShownBefore && !storingSettings)
			{
				applyingSettings = true;
				this.ApplyWindowSettings(settings);
				applyingSettings = false;
			}
		}

		public virtual bool CustomBorder { get { return false; } }

		/// <summary>
		/// Re-applies the current settings object. ApplySettings also re-subscribes it, which
		/// leaves the handler count at one.
		/// </summary>
		private void OnSettingsPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			ApplySettings(settings);
		}

		protected override void OnClosed(EventArgs e)
		{
			base.OnClosed(e);
			Dispose();
		}

		public virtual void Dispose()
		{
			Dispatcher.ShutdownFinished -= DispatcherOnShutdownFinished;
			if (settings != null)
				settings.PropertyChanged -= OnSettingsPropertyChanged;
		}

		protected override void OnLoad()
		{
			base.OnLoad();
			// Settings passed in before loading were stored but may not have been applied to the
			// window, so they are applied again here.
			if (settings != null)
				ApplySettings(settings);
		}

		protected override void OnLocationChanged(EventArgs e)
		{
			base.OnLocationChanged(e);
			StoreSettings();
		}

		private void OnSizeChanged(object sender, SizeChangedEventArgs e)
		{
			StoreSettings();
		}

		private static void OnWindowStateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if(d == null)
				throw new ArgumentNullException("d");
			SettingsAwareWpfWindow window = d as SettingsAwareWpfWindow;
			// Only this type registers the handler, so any other sender fails loudly instead of
			// being ignored.
			if (!(d is SettingsAwareWpfWindow))
				throw new InvalidOperationException("Window state change handler for " + typeof(SettingsAwareWpfWindow).Name +
				                                    " doesn't accept object of type " + d.GetType().Name);
			window.StoreSettings();
		}
	}
}
