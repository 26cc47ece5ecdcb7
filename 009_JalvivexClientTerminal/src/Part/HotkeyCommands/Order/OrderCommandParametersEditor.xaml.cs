/*
 * Edits an order hotkey command's parameters in a WPF control by forwarding each new Parameters
 * value to an auto-notifying view model. The constructor builds that view model before the XAML
 * loads and fills the order-type and price-source combos. Dispose releases the view model and the
 * destination combo.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Jalvivex.ClientApi.Exec;
using Jalvivex.ClientTerminal.Framework.AutoNotify;
using Jalvivex.ClientTerminal.Framework.Wpf.App;

namespace Jalvivex.ClientTerminal.Part.HotkeyCommands.Order
{
	public partial class OrderCommandParametersEditor : IDisposable
	{
		/// <summary>
		/// Any change to Parameters, whether set directly or through a binding, runs the callback,
		/// which hands the new value to the view model. The default value is null.
		/// </summary>
		public static readonly DependencyProperty ParametersProperty = DependencyProperty.Register(
			"Parameters", typeof(OrderCommandParameters), typeof(OrderCommandParametersEditor), new PropertyMetadata(default(OrderCommandParameters), ParametersPropertyChangedCallback));

		private readonly IDestinationsProvider destinationsProvider;

		public OrderCommandParametersEditor(IDestinationsProvider destinationsProvider)
		{
			ViewModel = AutoNotifyPropertyChangedProxyCreator.Instance.Create<OrderCommandParametersEditorViewModel>(this);
			this.destinationsProvider = destinationsProvider;
			InitializeComponent();
			// Each combo lists every value of its enum, and both price-source combos list the same
			// PriceSource values.
			OrderTypeCombo.ItemsSource = Enum.GetValues(typeof(OrderCommandType));
			LimitPriceSourceCombo.ItemsSource = Enum.GetValues(typeof(PriceSource));
			StopPriceSourceCombo.ItemsSource = Enum.GetValues(typeof(PriceSource));
		}

		public OrderCommandParametersEditorViewModel ViewModel { get; set; }

		public IDestinationsProvider DestinationsProvider { get { return destinationsProvider; } }

		private static void ParametersPropertyChangedCallback(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
		{
			((OrderCommandParametersEditor)dependencyObject).SetNewParameters((OrderCommandParameters)dependencyPropertyChangedEventArgs.NewValue);
		}

		public OrderCommandParameters Parameters
		{
			get { return (OrderCommandParameters)GetValue(ParametersProperty); }
			set { SetValue(ParametersProperty, value); }
		}

		private void SetNewParameters(OrderCommandParameters newParameters)
		{
			// The view model takes a binding item, so the parameters are wrapped in a new item
			// with only CommandParameters set. A null value is wrapped the same way.
			ViewModel.SetNewParameters(new Framework.Hotkeys.HotkeyBindingItem() { CommandParameters = newParameters });
		}

		/// <summary>
		/// The destinations provider passed to the constructor is not disposed here.
		/// </summary>
		public void Dispose()
		{
			ViewModel.Dispose();
			DestinationCombo.Dispose();
		}
	}
}
