/*
 * Supplies the WPF view for the simplified send-order form. The constructor creates a view model
 * around this control's Dispatcher and forwards Loaded to the observer. Init stores the observer
 * and initializes the view model with the model and services, and settings and disposal pass
 * straight to the view model. OnApplyTemplate locates the quantity spinner, which the focus and
 * selection members rely on, so they need the template to have been applied.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Jalvivex.ClientApi.Auth;
using Jalvivex.ClientApi.Exec;
using Jalvivex.ClientTerminal.Framework.Linkage.Execution;
using Jalvivex.ClientTerminal.Framework.Manager;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Settings.Applier;
using Jalvivex.ClientTerminal.Framework.Threading.Wpf;
using Jalvivex.ClientTerminal.Framework.Wpf;
using Xceed.Wpf.Toolkit;

namespace Jalvivex.ClientTerminal.Part.SendOrderControl.WpfSendOrderControl
{
    /// <summary>
    /// Interaction logic for SendOrderControlSimplifiedView.xaml
    /// </summary>
    [TemplatePart(Name = PartQtyUpDown, Type = typeof(IntegerUpDown))]
    public partial class SendOrderControlSimplifiedView : ISendOrderView
    {
        public const string PartQtyUpDown = "PART_QtyUpDown";

        private readonly SendOrderControlViewModel viewModel;
        private ISendOrderObserver observer;
        private IntegerUpDown qtyUpDown;

        public SendOrderControlSimplifiedView()
        {
            // Loaded is subscribed before InitializeComponent, and the view model exists before
            // any XAML binding is built.
            viewModel = SendOrderControlViewModel.Create(new WpfDispatcherProvider(Dispatcher));
            Loaded += OnLoad;
            InitializeComponent();
        }

        public SendOrderControlViewModel ViewModel => viewModel;

        /// <summary>
        /// The observer is null until Init, so a Loaded event raised before Init is ignored.
        /// </summary>
        private void OnLoad(object sender, RoutedEventArgs e)
        {
            if (observer != null)
            {
                observer.HandleLoaded();
            }
        }

        public void Init(ISendOrderObserver observer, SendOrderModel model, ICurrentUserService currentUserService, ILinkableExecutionQueryService executionQueryService, IDestinationsProvider destinationsProvider, IEasyToBorrowService easyToBorrowService)
        {
            this.observer = observer;
            viewModel.Init(observer, model, currentUserService, executionQueryService, destinationsProvider, easyToBorrowService);
        }

        public void Dispose()
        {
            viewModel.Dispose();
        }

        public void ApplySettings(ISendOrderControlSettingsFrontend savedSettings)
        {
            viewModel.ApplySettings(savedSettings);
        }

        /// <summary>
        /// Throws if the template lacks the named part, so qtyUpDown is non-null once the template
        /// has been applied.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            qtyUpDown = (IntegerUpDown)Template.FindName(PartQtyUpDown, this);
            if (qtyUpDown == null)
            {
                throw new InvalidOperationException("PART_QtyUpDown not found in the control template.");
            }
        }

        #region IOrderForm

        public bool IsQtyFocused => qtyUpDown.IsKeyboardFocusWithin;

        /// <summary>
        /// Only the two quantity elements map to a control here; any other element is ignored.
        /// </summary>
        public void FocusElement(OrderFormElement element)
        {
            if (element == OrderFormElement.QtyField || element == OrderFormElement.LotsQtyField)
            {
                qtyUpDown.Focus();
            }
        }

        /// <summary>
        /// When select-all is not wanted, it turns off SelectAllOnGotFocus for the duration of
        /// Focus so that focusing does not select the text, then turns it back on. After focusing
        /// it either selects all or puts the caret at the end. For example, with text "100", focus
        /// true and selectAll false, the caret lands at position 3.
        /// </summary>
        public void SetQtyFocus(bool focus, bool selectAll)
        {
            bool resetSelectAll = false;
            if (!selectAll && qtyUpDown.SelectAllOnGotFocus)
            {
                qtyUpDown.SelectAllOnGotFocus = false;
                resetSelectAll = true;
            }
            if (focus)
            {
                qtyUpDown.Focus();
            }
            if (selectAll || focus)
            {
                // Requires a WatermarkTextBox inside the spinner's template, and throws otherwise.
                var watermarkTextBox = VisualChildrenHelper.FindChild<WatermarkTextBox>(qtyUpDown);
                if (watermarkTextBox == null)
                {
                    throw new InvalidOperationException(qtyUpDown.GetType().Name + " template should contain " + typeof(WatermarkTextBox).Name);
                }
                if (selectAll)
                {
                    watermarkTextBox.SelectAll();
                }
                else
                {
                    watermarkTextBox.Select(watermarkTextBox.Text.Length, 0);
                }
            }
            if (resetSelectAll)
            {
                qtyUpDown.SelectAllOnGotFocus = true;
            }
        }

        #endregion

    }
}
