/*
 * Hosts a WPF editor for the parameters of an order hotkey command. The constructor builds a
 * change-notifying view model through a proxy creator, loads the markup and fills the order-type
 * combo box and both price-source combo boxes with every value of their enums. Whenever the
 * Parameters dependency property changes, a static callback routes the new value to the instance.
 * The instance then passes that value's hotkey binding item on to the view model. Dispose releases
 * the view model and the destination combo box.
 */
namespace Jalvivex.ClientTerminal.Part.HotkeyCommands.Order.DesignOrderCommandParameters
{
    using System;
    using System.Windows;
    using System.Windows.Controls;

    using Jalvivex.ClientApi.Exec;
    using Jalvivex.ClientTerminal.Framework.AutoNotify;
    using Jalvivex.ClientTerminal.Part.SettingsForm.ViewModels;

    /// <summary>
    /// Interaction logic for DesignOrderCommandParametersEditor.xaml
    /// </summary>
    public partial class DesignOrderCommandParametersEditor : UserControl, IDisposable
    {
        /// <summary>
        /// Registered with a null default and no change callback, so setting it runs no code in
        /// this class.
        /// </summary>
        public static readonly DependencyProperty DestinationsProviderProperty = DependencyProperty.Register(nameof(DestinationsProvider), typeof(IDestinationsProvider), typeof(DesignOrderCommandParametersEditor), new PropertyMetadata(null));

        public static readonly DependencyProperty ParametersProperty = DependencyProperty.Register(nameof(Parameters), typeof(HotkeyBindingItemViewModel), typeof(DesignOrderCommandParametersEditor), new PropertyMetadata(null, ParametersPropertyChangedCallback));

        public DesignOrderCommandParametersEditor()
        {
            this.ViewModel = AutoNotifyPropertyChangedProxyCreator.Instance.Create<OrderCommandParametersEditorViewModel>(this);
            this.InitializeComponent();
            // Runs after InitializeComponent because the named combo boxes are only assigned
            // there.
            this.OrderTypeCombo.ItemsSource = Enum.GetValues(typeof(OrderCommandType));
            this.LimitPriceSourceCombo.ItemsSource = Enum.GetValues(typeof(PriceSource));
            this.StopPriceSourceCombo.ItemsSource = Enum.GetValues(typeof(PriceSource));
        }

        public OrderCommandParametersEditorViewModel ViewModel { get; set; }

        public IDestinationsProvider DestinationsProvider
        {
            get
            {
                return (IDestinationsProvider)this.GetValue(DestinationsProviderProperty);
            }

            set
            {
                this.SetValue(DestinationsProviderProperty, value);
            }
        }

        public HotkeyBindingItemViewModel Parameters
        {
            get
            {
                return (HotkeyBindingItemViewModel)this.GetValue(ParametersProperty);
            }

            set
            {
                this.SetValue(ParametersProperty, value);
            }
        }

        #region Public Methods

        public void Dispose()
        {
            this.ViewModel.Dispose();
            this.DestinationCombo.Dispose();
        }
        #endregion

        #region Methods

        /// <summary>
        /// WPF calls this on the property's owner for each value change, including the first
        /// assignment away from the null default.
        /// </summary>
        private static void ParametersPropertyChangedCallback(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            ((DesignOrderCommandParametersEditor)dependencyObject).SetNewParameters((HotkeyBindingItemViewModel)dependencyPropertyChangedEventArgs.NewValue);
        }

        private void SetNewParameters(HotkeyBindingItemViewModel newParameters)
        {
            // Requires a non-null value, because its HotkeyBindingItem is read directly.
            this.ViewModel.SetNewParameters(newParameters.HotkeyBindingItem);
        }
        #endregion
    }
}
