/*
 * WPF user control that keeps its dependency properties in step with a
 * DestinationComboBoxViewModel. DestinationsProvider flows one way into the view model.
 * DestinationSource and FixedDestination bind two-way by default and are mirrored in both
 * directions: the property-changed callbacks copy control changes to the Vm properties, and
 * OnViewModelPropertyChanged copies Vm changes back. Each copy first compares the two values, so a
 * change is not echoed back and forth. Dispose releases the view model that the constructor
 * creates.
 */
using Jalvivex.ClientApi.Exec;
using Jalvivex.ClientTerminal.Framework.Linkage;
using Jalvivex.ClientTerminal.Framework.Threading.Wpf;
using System;
using System.ComponentModel;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Jalvivex.ClientTerminal.Part.HotkeyCommands.Order
{
    public partial class DestinationComboBox : UserControl, IDisposable
    {
        /// <summary>
        /// Created in the constructor, owned by this control and disposed in Dispose.
        /// </summary>
        private readonly DestinationComboBoxViewModel viewModel;

        public DestinationComboBox()
        {
            // The view model must exist before InitializeComponent, because property values set in
            // XAML can fire the dependency-property callbacks, and those callbacks dereference
            // viewModel.
            viewModel = DestinationComboBoxViewModel.Create(new WpfDispatcherProvider(Dispatcher));
            viewModel.PropertyChanged += OnViewModelPropertyChanged;

            InitializeComponent();
        }

        private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Quick prefilter: only names that start with 'V' can match the two Vm cases below. A
            // null or empty name, which means that all properties changed, is ignored.
            if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName[0] != 'V')
            {
                return;
            }

            switch (e.PropertyName)
            {
                case nameof(DestinationComboBoxViewModel.VmDestinationSource):
                    // Comparing first prevents a loop. Setting DestinationSource runs
                    // DestinationSourcePropertyChangedCallback, which finds that the view model
                    // already holds the same value and writes nothing back.
                    if (DestinationSource != viewModel.VmDestinationSource)
                    {
                        DestinationSource = viewModel.VmDestinationSource;
                    }
                    break;
                case nameof(DestinationComboBoxViewModel.VmFixedDestination):
                    if (FixedDestination != viewModel.VmFixedDestination)
                    {
                        FixedDestination = viewModel.VmFixedDestination;
                    }
                    break;
            }
        }

        public DestinationComboBoxViewModel ViewModel
        {
            get
            {
                return viewModel;
            }
        }

        #region Dependency Properties

        /// <summary>
        /// One-way into the view model: the callback passes each new provider, null included, to
        /// SetDestinationsProvider. WPF does not call it for the initial default of null.
        /// </summary>
        public static readonly DependencyProperty DestinationsProviderProperty =
            DependencyProperty.Register("DestinationsProvider",
                typeof(IDestinationsProvider), typeof(DestinationComboBox),
                new PropertyMetadata(null, DestinationsProviderPropertyChangedCallback));
        private static void DestinationsProviderPropertyChangedCallback(
            DependencyObject dependencyObject,
            DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            ((DestinationComboBox)dependencyObject).viewModel.SetDestinationsProvider(
                (IDestinationsProvider)dependencyPropertyChangedEventArgs.NewValue);
        }
        public IDestinationsProvider DestinationsProvider
        {
            get { return (IDestinationsProvider)GetValue(DestinationsProviderProperty); }
            set { SetValue(DestinationsProviderProperty, value); }
        }


        /// <summary>
        /// Defaults to DestinationSource.Current and binds two-way, so values copied here from the
        /// view model also reach the bound source.
        /// </summary>
        public static readonly DependencyProperty DestinationSourceProperty =
            DependencyProperty.Register("DestinationSource",
                typeof(DestinationSource), typeof(DestinationComboBox),
                new FrameworkPropertyMetadata(DestinationSource.Current,
                    FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    DestinationSourcePropertyChangedCallback));
        private static void DestinationSourcePropertyChangedCallback(
            DependencyObject dependencyObject,
            DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            var control = ((DestinationComboBox) dependencyObject);
            if (control.viewModel.VmDestinationSource != control.DestinationSource)
            {
                control.viewModel.VmDestinationSource = control.DestinationSource;
            }
        }
        public DestinationSource DestinationSource
        {
            get { return (DestinationSource)GetValue(DestinationSourceProperty); }
            set { SetValue(DestinationSourceProperty, value); }
        }

        /// <summary>
        /// Defaults to null. The string comparison in the callback is by value, so an equal string
        /// causes no write.
        /// </summary>
        public static readonly DependencyProperty FixedDestinationProperty =
            DependencyProperty.Register("FixedDestination", typeof(string), typeof(DestinationComboBox),
                new FrameworkPropertyMetadata(null,
                    FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    FixedDestinationPropertyChangedCallback));
        private static void FixedDestinationPropertyChangedCallback(
            DependencyObject dependencyObject,
            DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            var control = ((DestinationComboBox)dependencyObject);
            if (control.viewModel.VmFixedDestination != control.FixedDestination)
            {
                control.viewModel.VmFixedDestination = control.FixedDestination;
            }
        }
        public string FixedDestination
        {
            get { return (string)GetValue(FixedDestinationProperty); }
            set { SetValue(FixedDestinationProperty, value); }
        }
        #endregion

        /// <summary>
        /// WPF never calls Dispose on controls, so the owner of this control has to call it to
        /// release the view model.
        /// </summary>
        public void Dispose()
        {
            viewModel.Dispose();
        }
    }
}
