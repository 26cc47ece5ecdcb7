/*
 * This is the code-behind for a WPF order entry form. It creates its view model on this control's
 * dispatcher and forwards Init, settings and disposal to it. Load events and send-button clicks go
 * to an observer that Init supplies. Numpad digits set the quantity to the digit times a
 * configured multiplier. The focus helpers choose the integer or decimal quantity editor from the
 * view model's size unit, and they reach that editor's inner WatermarkTextBox to place focus and
 * the text selection.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Jalvivex.ClientApi.Auth;
using Jalvivex.ClientApi.Exec;
using Jalvivex.ClientTerminal.Framework.Formatting;
using Jalvivex.ClientTerminal.Framework.Linkage.Execution;
using Jalvivex.ClientTerminal.Framework.Settings;
using Jalvivex.ClientTerminal.Framework.Settings.Applier;
using Jalvivex.ClientTerminal.Framework.Wpf;
using Jalvivex.ClientTerminal.Framework.Wpf.App;
using Jalvivex.ClientTerminal.Framework.Wpf.Themes.CommonControls;
using Jalvivex.ClientTerminal.Framework.Threading.Wpf;

using Xceed.Wpf.Toolkit;

namespace Jalvivex.ClientTerminal.Part.SendOrderControl.WpfSendOrderControl
{
    /// <summary>
    /// Interaction logic for SendOrderControlView.xaml
    /// </summary>
    public partial class SendOrderControlView : ISendOrderView
    {
        private readonly SendOrderControlViewModel viewModel;
        /// <summary>
        /// This is set only by Init. OnLoad skips the call while it is still null.
        /// </summary>
        private ISendOrderObserver observer;

        public SendOrderControlView()
        {
            // The view model is built before InitializeComponent, so it exists before the XAML is
            // loaded. It receives a dispatcher provider wrapping this control's own Dispatcher.
            viewModel = SendOrderControlViewModel.Create(new WpfDispatcherProvider(Dispatcher));

            Loaded += OnLoad;

            InitializeComponent();

            KeyDown += OnKeyDown;
        }

        private void OnKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // A multiplier of zero turns the numpad shortcuts off, and every key then passes on
            // unhandled.
            int numpadMultiplier = ViewModel.SettingsApplier.Settings.NumPudMultiplier;
            if (numpadMultiplier == 0)
            {
                return;
            }
            // The key is marked handled up front, and the default branch clears the flag again, so
            // only NumPad0 to NumPad9 are swallowed and other keys still reach the editors.
            e.Handled = true;

            switch (e.Key)
            {
                case Key.NumPad0:
                    // NumPad0 always sets zero. For the other digits, with a multiplier of 100,
                    // NumPad3 gives a quantity of 300.
                    ViewModel.Model.Qty = 0;
                    break;
                case Key.NumPad1:
                    ViewModel.Model.Qty = 1*numpadMultiplier;
                    break;
                case Key.NumPad2:
                    ViewModel.Model.Qty = 2 * numpadMultiplier;
                    break;
                case Key.NumPad3:
                    ViewModel.Model.Qty = 3 * numpadMultiplier;
                    break;
                case Key.NumPad4:
                    ViewModel.Model.Qty = 4 * numpadMultiplier;
                    break;
                case Key.NumPad5:
                    ViewModel.Model.Qty = 5 * numpadMultiplier;
                    break;
                case Key.NumPad6:
                    ViewModel.Model.Qty = 6 * numpadMultiplier;
                    break;
                case Key.NumPad7:
                    ViewModel.Model.Qty = 7 * numpadMultiplier;
                    break;
                case Key.NumPad8:
                    ViewModel.Model.Qty = 8 * numpadMultiplier;
                    break;
                case Key.NumPad9:
                    ViewModel.Model.Qty = 9 * numpadMultiplier;
                    break;
                default:
                    e.Handled = false;
                    break;
            }
        }

        private void OnLoad(object sender, RoutedEventArgs e)
        {
            observer?.HandleLoaded();
        }

        public void Init(
            ISendOrderObserver observer,
            SendOrderModel model,
            ICurrentUserService currentUserService,
            ILinkableExecutionQueryService executionQueryService,
            IDestinationsProvider destinationsProvider,
            IEasyToBorrowService easyToBorrowService)
        {
            // The observer is kept here for the Loaded and send-button handlers, and it is also
            // passed into the view model.
            this.observer = observer;
            viewModel.Init(observer, model, currentUserService, executionQueryService, destinationsProvider, easyToBorrowService);
        }

        public void Dispose()
        {
            viewModel.Dispose();
        }

        public void ApplySettings(ISendOrderControlSettingsFrontend controlSettings)
        {
            viewModel.ApplySettings(controlSettings);
        }

        public SendOrderControlViewModel ViewModel => viewModel;

        /// <summary>
        /// All four quantity editors are checked, so the answer holds whichever size unit is
        /// currently shown.
        /// </summary>
        public bool IsQtyFocused => QtyUpDown.IsKeyboardFocusWithin || DisplayQtyUpDown.IsKeyboardFocusWithin
            || DecimalQtyUpDown.IsKeyboardFocusWithin || DecimalDisplayQtyUpDown.IsKeyboardFocusWithin;

        public bool IsAccountFocused => AccountComboBox.IsKeyboardFocusWithin;

        /// <summary>
        /// The view shows the lots editors instead of the shares ones when the size unit is lots.
        /// </summary>
        private bool IsLots => ViewModel.CurrentSizeUnit == SizeUnits.Lots;

        public void FocusElement(OrderFormElement element)
        {
            switch (element)
            {
                case OrderFormElement.TypeField:
                    OrderTypeComboBox.Focus();
                    break;
                case OrderFormElement.SideField:
                    SideComboBox.Focus();
                    break;
                case OrderFormElement.QtyField:
                // Either field goes to the editor the view model's size unit shows.
                case OrderFormElement.LotsQtyField:
                    (IsLots ? DecimalQtyUpDown : (Control)QtyUpDown).Focus();
                    break;
                case OrderFormElement.DisplayQtyField:
                case OrderFormElement.DisplayLotsQtyField:
                    (IsLots ? DecimalDisplayQtyUpDown : (Control)DisplayQtyUpDown).Focus();
                    break;
                case OrderFormElement.LimitPriceField:
                    LimitPriceUpDown.Focus();
                    break;
                case OrderFormElement.StopPriceField:
                    StopPriceUpDown.Focus();
                    break;
                case OrderFormElement.SendButton:
                    SendButton.Focus();
                    break;
            }
        }

        public void SetQtyFocus(bool focus, bool selectAll)
        {
            // Lots use the decimal editor and shares use the integer one. The cast lets both
            // branches of the conditional share the Control type.
            var qtyUpDown = IsLots ? DecimalQtyUpDown : (Control)QtyUpDown;
            bool oldValueForSelectAllOnGotFocus = false;
            bool oldValueForDecimalSelectAllOnGotFocus = false;
            // When the caller does not want the text selected, SelectAllOnGotFocus is switched off
            // on both editors, not only the chosen one. The two flags record which editors had it
            // on, so only those are switched back on afterwards.
            if (!selectAll)
            {
                // For integer up down
                if (QtyUpDown.SelectAllOnGotFocus)
                {
                    QtyUpDown.SelectAllOnGotFocus = false;
                    oldValueForSelectAllOnGotFocus = true;
                }
                // For decimal up down
                if (DecimalQtyUpDown.SelectAllOnGotFocus)
                {
                    DecimalQtyUpDown.SelectAllOnGotFocus = false;
                    oldValueForDecimalSelectAllOnGotFocus = true;
                }
            }

            // The template is applied first: the editor of the unit just switched to may not have been
            // shown yet, and focus and the selection go to the template's inner text box.
            qtyUpDown.ApplyTemplate();
            // Focus is given only on request. A call with focus false and selectAll true still
            // changes the selection in the inner text box.
            if (focus)
            {
                qtyUpDown.Focus();
            }
            
            // This block runs if either flag is set, so a focus request without selectAll still
            // moves the caret.
            if (selectAll || focus)
            {
                // The selection has to be set on the template's inner text box, because the
                // up-down control exposes no selection API of its own.
                var watermarkTextBox = qtyUpDown.FindChild<WatermarkTextBox>();
                if (watermarkTextBox == null)
                {
                    // The selection cannot be placed without the inner text box, so a template
                    // lacking one is reported as an error rather than ignored.
                    throw new InvalidOperationException($"{qtyUpDown.GetType().Name} template should contain {nameof(WatermarkTextBox)}");
                }

                if (selectAll)
                {
                    watermarkTextBox.SelectAll();
                }
                else
                {
                    // This puts the caret after the last character with nothing selected. For text
                    // "250", the caret goes to index 3.
                    watermarkTextBox.Select(watermarkTextBox.Text.Length, 0);
                }
            }

            // The auto-select behaviour is restored only after focus has been given, so the
            // earlier Focus call did not select the text.
            if (oldValueForSelectAllOnGotFocus)
            {
                QtyUpDown.SelectAllOnGotFocus = true;
            }
            if (oldValueForDecimalSelectAllOnGotFocus)
            {
                DecimalQtyUpDown.SelectAllOnGotFocus = true;
            }
        }

        private void OnSendButtonClicked(object sender, RoutedEventArgs e)
        {
            // The click itself does no validation or sending. It only notifies the observer that
            // Init stored.
            observer.OnOrderSendButtonClick();
        }


    }
}
