/*
 * A WPF control that shows the Level 2 grids and turns mouse presses on their rows into
 * PriceLevelClicked events. It creates its own view model on this control's dispatcher and binds
 * its IsVertical property to the view model. OnApplyTemplate locates the three template grids.
 * Settings reach the view model and all three grids through a deferred applier that starts
 * forwarding only after Loaded. All settings changes are marshalled to the UI thread.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Jalvivex.ClientTerminal.CustomControl.Grid;
using Jalvivex.ClientTerminal.Framework;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Settings.Applier;
using Jalvivex.ClientTerminal.Framework.Wpf;
using Jalvivex.ClientTerminal.Framework.Hotkeys.Events;
using Jalvivex.ClientTerminal.Framework.Threading.Wpf;
using Jalvivex.Common.Utils;

namespace Jalvivex.ClientTerminal.Part.Level2Control.WpfLevel2View
{
    [TemplatePart(Name = "FloatingVerticalHeaderDataGrid", Type = typeof(SettingsAwareWpfDataGrid))]
    [TemplatePart(Name = "FirstDataGrid", Type = typeof(SettingsAwareWpfDataGrid))]
    [TemplatePart(Name = "SecondDataGrid", Type = typeof(SettingsAwareWpfDataGrid))]
    public partial class WpfLevel2View : UserControl, ILevel2View, ISettingsAware<ILevel2ControlSettingsFrontend>, ISettingsAware, IDisposable
    {
        /// <summary>
        /// Defaults to false. The binding set in the constructor drives it from the view model's
        /// IsVertical.
        /// </summary>
        public static readonly DependencyProperty IsVerticalProperty = DependencyProperty.Register(
            Property.NameOf((WpfLevel2View x) => x.IsVertical),
            typeof(bool),
            typeof(WpfLevel2View),
            new PropertyMetadata(false));

        public event EventHandler<PriceLevelClickedEventArgs> PriceLevelClicked;

        private readonly WpfLevel2ViewModel viewModel;
        /// <summary>
        /// Both callbacks passed to it re-apply the whole settings object, whether the settings
        /// were replaced or a single property changed.
        /// </summary>
        private readonly ExtendedDeferredSettingsApplier<ILevel2ControlSettingsFrontend> settingsApplier;

        private SettingsAwareWpfDataGrid floatingVerticalHeaderDataGrid;
        private SettingsAwareWpfDataGrid firstDataGrid;
        private SettingsAwareWpfDataGrid secondDataGrid;

        public WpfLevel2View()
        {
            settingsApplier = new ExtendedDeferredSettingsApplier<ILevel2ControlSettingsFrontend>(ApplySettings, OnSettingsPropertyChanged, null);
            viewModel = WpfLevel2ViewModel.Create(new WpfDispatcherProvider(Dispatcher));

            // The binding is set before InitializeComponent, so the XAML already sees the view
            // model's orientation.
            SetBinding(IsVerticalProperty, new Binding(Property.NameOf(() => viewModel.IsVertical)) {Source = viewModel});

            InitializeComponent();

            Loaded += (a, b) =>
            {
                // Forwarding waits until Loaded because ApplySettings dereferences the grids found
                // in OnApplyTemplate.
                settingsApplier.StartForwarding();
            };
        }

        public ILevel2ViewModel ViewModel
        {
            get { return viewModel; }
        }

        public bool IsVertical
        {
            get { return (bool)GetValue(IsVerticalProperty); }
            set { SetValue(IsVerticalProperty, value); }
        }

        public void Dispose()
        {
            viewModel.Dispose();
            // The null checks cover a view disposed before its template was applied.
            if (firstDataGrid != null)
            {
                firstDataGrid.PreviewMouseDown -= OnDataGridPreviewMouseDown;
            }
            if (secondDataGrid != null)
            {
                secondDataGrid.PreviewMouseDown -= OnDataGridPreviewMouseDown;
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The first and second grids must be present in the template, because handlers are
            // attached to them without a null check.
            floatingVerticalHeaderDataGrid = (SettingsAwareWpfDataGrid) Template.FindName("FloatingVerticalHeaderDataGrid", this);
            firstDataGrid = (SettingsAwareWpfDataGrid) Template.FindName("FirstDataGrid", this);
            secondDataGrid = (SettingsAwareWpfDataGrid) Template.FindName("SecondDataGrid", this);
            // PreviewMouseDown tunnels from the grid down to the row, so the click is seen for any
            // mouse button before the grid itself handles it.
            firstDataGrid.PreviewMouseDown += OnDataGridPreviewMouseDown;
            secondDataGrid.PreviewMouseDown += OnDataGridPreviewMouseDown;
        }

        /// <summary>
        /// The explicit interface member and the typed property return the same applier instance.
        /// </summary>
        ISettingsApplier ISettingsAware.SettingsApplier
        {
            get { return settingsApplier; }
        }

        public ISettingsApplier<ILevel2ControlSettingsFrontend> SettingsApplier
        {
            get { return settingsApplier; }
        }

        private void ApplySettings(ILevel2ControlSettingsFrontend oldSettings, ILevel2ControlSettingsFrontend newSettings)
        {
            ApplySettings(newSettings);
        }

        protected void OnSettingsPropertyChanged(ILevel2ControlSettingsFrontend settings, string propertyName)
        {
            ApplySettings(settings);
        }

        private void ApplySettings(ILevel2ControlSettingsFrontend newSettings)
        {
            // Grids and view model are touched only on the UI thread, because the applier may
            // invoke this from another thread.
            UIControlMultithreadingUpdates.ExecuteInUIThread(this, () =>
            {
                viewModel.ApplySettings(newSettings);

                floatingVerticalHeaderDataGrid.ApplySettings(newSettings.GridSettings);
                firstDataGrid.ApplySettings(newSettings.GridSettings);
                secondDataGrid.ApplySettings(newSettings.GridSettings);
            });
        }

        private void OnDataGridPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            LevelClicked(e);
        }

        private void LevelClicked(MouseButtonEventArgs e)
        {
            // Walks up from the clicked element to its DataGridRow. Presses on headers or empty
            // grid space find no row and are ignored.
            var row = WpfUiHelper.TryFindParent<DataGridRow>((DependencyObject) e.OriginalSource);
            if (row == null)
            {
                return;
            }

            var item = row.Item;
            // Every row item is assumed to be a WpfLevel2RowViewModel. Rows cleared by Hide have
            // no record and raise nothing.
            var level2Record = ((WpfLevel2RowViewModel) item).Level2Record;
            if (level2Record == null)
            {
                return;
            }

            IPriceLevelInfo priceLevelInfo = new PriceLevelInfo(level2Record);
            // The event carries the clicked level, the mouse event and the last button pressed.
            IMouseClickEvent mouseClickEvent = MouseClickEvent.From(e);
            var lastClicked = MouseClickEvent.GetLastClickedButton(e);
            RaisePriceLevelClicked(new PriceLevelClickedEventArgs(priceLevelInfo, mouseClickEvent, lastClicked));
        }

        private void RaisePriceLevelClicked(PriceLevelClickedEventArgs e)
        {
            EventUtil.Raise(PriceLevelClicked, this, e);
        }
    }
}
