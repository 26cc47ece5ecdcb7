using Jalvivex.ClientTerminal.Part.PositionsControl;

namespace Jalvivex.ClientTerminal.Part.ManualTradeForm
{
    /// <summary>
    /// Opens a manual trade window, filled in to close the given position when there is one.
    /// </summary>
    public class ManualTradeFormService
    {
        public void ShowManualTradeForm(PositionKey position)
        {
            IManualTradeFormView view = new ManualTradeFormView();
            var viewModel = view.GetManualTradeControl().ViewModel;
            viewModel.SetPrefilledProperties(position);
            // The view model holds a background thread, which ends with the window.
            view.Closed += (sender, args) => viewModel.Dispose();
            view.Show();
        }
    }
}
