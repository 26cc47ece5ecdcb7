/*
 * WPF control that exposes QuantitySource and Quantity as dependency properties and mirrors them
 * into an OrderQuantityEditorViewModel obtained from the auto-notify proxy creator. A
 * dependency-property change is copied into the view model by its changed callback, and a change
 * to VmQuantitySource or VmQuantity is copied back by OnViewModelPropertyChanged. Both directions
 * write only when the values differ, so a change passed one way and echoed back stops after one
 * round trip. The keyboard focus state is also pushed to the view model at construction and on
 * every focus change.
 */
using System.Windows;
using System.Windows.Controls;
using Jalvivex.ClientTerminal.Framework.AutoNotify;

namespace Jalvivex.ClientTerminal.Part.HotkeyCommands.Order
{
    public partial class OrderQuantityEditor : UserControl
    {
        /// <summary>
        /// Defaults to Current and binds two-way by default, so a bound source receives the value
        /// chosen or typed in the editor.
        /// </summary>
        public static readonly DependencyProperty QuantitySourceProperty =
            DependencyProperty.Register("QuantitySource", typeof(QuantitySource), typeof(OrderQuantityEditor),
                                        new FrameworkPropertyMetadata(QuantitySource.Current, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                                                                      QuantitySourcePropertyChangedCallback));

        /// <summary>
        /// Same two-way default binding as QuantitySource, starting at 0; its callback mirrors the
        /// value into VmQuantity.
        /// </summary>
        public static readonly DependencyProperty QuantityProperty =
            DependencyProperty.Register("Quantity", typeof(int), typeof(OrderQuantityEditor),
                                        new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                                                                      QuantityPropertyChangedCallback));

        private readonly OrderQuantityEditorViewModel viewModel;

        public OrderQuantityEditor()
        {
            // The view model type is abstract, so it is created through the proxy creator. The
            // handler is attached before InitializeComponent, so view-model changes made while the
            // XAML loads already reach the dependency properties.
            viewModel = AutoNotifyPropertyChangedProxyCreator.Instance.Create<OrderQuantityEditorViewModel>();
            viewModel.PropertyChanged += OnViewModelPropertyChanged;
            InitializeComponent();
            viewModel.IsKeyboardFocusWithin = IsKeyboardFocusWithin;
        }

        private void OnViewModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Cheap filter: only names starting with 'V' can be one of the two mirrored
            // properties, so all other notifications return at once.
            if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName[0] != 'V')
                return;

            switch (e.PropertyName)
            {
                case "VmQuantitySource":
                    if (QuantitySource != viewModel.VmQuantitySource)
                        QuantitySource = viewModel.VmQuantitySource;
                    break;
                case "VmQuantity":
                    if (Quantity != viewModel.VmQuantity)
                        Quantity = viewModel.VmQuantity;
                    break;
            }
        }

        protected override void OnIsKeyboardFocusWithinChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnIsKeyboardFocusWithinChanged(e);
            viewModel.IsKeyboardFocusWithin = IsKeyboardFocusWithin;
        }

        public OrderQuantityEditorViewModel ViewModel
        {
            get { return viewModel; }
        }

        private static void QuantitySourcePropertyChangedCallback(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            var quantityEditor = (OrderQuantityEditor)dependencyObject;
            if (quantityEditor.viewModel.VmQuantitySource != quantityEditor.QuantitySource)
                quantityEditor.viewModel.VmQuantitySource = quantityEditor.QuantitySource;
        }

        public QuantitySource QuantitySource
        {
            get { return (QuantitySource)GetValue(QuantitySourceProperty); }
            set { SetValue(QuantitySourceProperty, value); }
        }

        private static void QuantityPropertyChangedCallback(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            var quantityEditor = (OrderQuantityEditor)dependencyObject;
            if (quantityEditor.viewModel.VmQuantity != quantityEditor.Quantity)
                quantityEditor.viewModel.VmQuantity = quantityEditor.Quantity;
        }

        public int Quantity
        {
            get { return (int)GetValue(QuantityProperty); }
            set { SetValue(QuantityProperty, value); }
        }

    }
}
