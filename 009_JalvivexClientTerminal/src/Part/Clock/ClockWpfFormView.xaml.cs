/*
 * A clock window that keeps its view model in a property-change proxy and forwards events to an
 * observer. Attach stores the observer and connects the view model to a ClockModel. While an
 * observer is attached, loading the window and releasing a key are passed on to it. After Detach,
 * both events are ignored.
 */
using System.Windows;
using System.Windows.Input;
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Jalvivex.ClientTerminal.Part.Settings.Common;

namespace Jalvivex.ClientTerminal.Part.Clock
{
	/// <summary>
	/// Логика взаимодействия для ClockWpfFormView.xaml
	/// </summary>
	public partial class ClockWpfFormView : SettingsAwareWpfWindow, IClockView
	{
		public ClockWpfFormView()
		{
			// The view model is created before InitializeComponent, so ViewModel is already
			// non-null when the markup loads.
			ViewModel = AutoNotifyPropertyChangedProxyCreator.Instance.Create<ClockViewModel>();

			InitializeComponent();
			Loaded += OnLoaded;
		}

		private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
		{
			if (observer == null)
			{
				return;
			}
			observer.HandleViewLoaded();
		}

		#region IClockView

		public ClockViewModel ViewModel { get; private set; }

		/// <summary>
		/// A null settings object is ignored. Otherwise the window settings are applied through the
		/// base class, and then the link settings view is pointed at this persist id under the
		/// "Clock" category.
		/// </summary>
		public void ApplySettings(ClockSettings settings)
		{
			if (settings == null)
			{
				return;
			}
			base.ApplySettings(settings.WindowSettings);

			LinkSettingsView.ViewModel.SelectedPersistId = settings.PersistId;
			LinkSettingsView.ViewModel.SelectedCategoryId = "Clock";
		}

		public void DeactivateView()
		{
			// Hide keeps the window object alive, so it can be shown again later.
			Hide();
		}

		//
		// IClockView implementation
		//

		#region ClockView for observers

		public void Attach(IClockObserver clockObserver, ClockModel clockModel)
		{
			observer = clockObserver;
			ViewModel.Attach(clockModel);
		}

		public void Detach()
		{
			// Detach clears only the observer; the view model stays attached to its model.
			observer = null;
		}

		#endregion ClockView for observers

		#endregion IClockView

		private IClockObserver observer;

		/// <summary>
		/// Like OnLoaded, this handler ignores a key released while no observer is attached.
		/// </summary>
		private void OnClockWpfFormViewKeyUp(object sender, KeyEventArgs e)
		{
			if (observer == null)
			{
				return;
			}
			// Any released key switches the time zone; the key in e is not checked.
			observer.SwitchTimeZone();
		}
	}
}
