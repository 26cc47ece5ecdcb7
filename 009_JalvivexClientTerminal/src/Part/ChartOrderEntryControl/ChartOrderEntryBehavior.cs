/*
 * Keeps the chart order-entry price box and its view model in step. It flags whether the box has
 * focus and copies the box's text into the view model. Handlers are hooked when the behavior
 * attaches and unhooked when it detaches.
 */
namespace Jalvivex.ClientTerminal.Part.ChartOrderEntryControl
{
    using System.Windows;
    using System.Windows.Interactivity;

    using Xceed.Wpf.Toolkit;

    public class ChartOrderEntryBehavior : Behavior<DecimalUpDown>
    {
        /// <summary>
        /// Casts the control's DataContext on each access, so the DataContext must be a
        /// ChartOrderEntryViewModel whenever one of the handlers below runs.
        /// </summary>
        private ChartOrderEntryViewModel ViewModel
        {
            get { return (ChartOrderEntryViewModel) AssociatedObject.DataContext; }
        }

        protected override void OnAttached()
        {
            base.OnAttached();

            AssociatedObject.GotFocus += OnGotFocus;
            AssociatedObject.LostFocus += OnLostFocus;
            AssociatedObject.ValueChanged += OnUserTextChanged;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            AssociatedObject.GotFocus -= OnGotFocus;
            AssociatedObject.LostFocus -= OnLostFocus;
            AssociatedObject.ValueChanged -= OnUserTextChanged;
        }

        private void OnGotFocus(object sender, RoutedEventArgs e)
        {
            ViewModel.IsSelectedPriceFocused = true;
        }

        private void OnLostFocus(object sender, RoutedEventArgs e)
        {
            ViewModel.IsSelectedPriceFocused = false;
        }

        /// <summary>
        /// Runs on the control's ValueChanged event and forwards the displayed Text rather than the
        /// decimal Value.
        /// </summary>
        private void OnUserTextChanged(object sender, RoutedEventArgs e)
        {
            ViewModel.SelectedPriceText = AssociatedObject.Text;
        }
    }
}
