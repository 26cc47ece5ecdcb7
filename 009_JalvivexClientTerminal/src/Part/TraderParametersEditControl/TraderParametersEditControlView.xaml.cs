/*
 * Builds the trading-parameter editor pane behind the edit control. The view creates its view
 * model bound to its own dispatcher and waits for that model's OnInitialized callback. Only then,
 * once the first parameter set has arrived, does it add the editors. Each editor is bound to a
 * property of the view model's TraderParameters object, and each maximum is read from that object
 * at build time. The set of editors, and their templates, depend on whether the current user is
 * flagged IsSuperManager.
 */
namespace Jalvivex.ClientTerminal.Part.TraderParametersEditControl
{
    using Jalvivex.ClientTerminal.Framework.Threading.Wpf;
    using Jalvivex.ClientTerminal.Part.Settings.Pane;
    using Jalvivex.ClientTerminal.Part.Settings.Pane.Editors;
    using Jalvivex.Common.Transport.Tcp.Messages.Data;
    using System.Windows;
    using System.Windows.Controls;

    public partial class TraderParametersEditControlView : UserControl
    {
        private readonly TraderParametersEditControlViewModel viewModel;

        public TraderParametersEditControlView()
        {
            // The dispatcher provider wraps this control's Dispatcher, so the view model's UI-side
            // calls are tied to the thread that created this control.
            this.viewModel = TraderParametersEditControlViewModel.Create(new WpfDispatcherProvider(this.Dispatcher));
            // The subscription is made before InitializeComponent and before any Initialize call
            // from a presenter, so the first arrival of parameters cannot be missed.
            this.viewModel.OnInitialized += this.OnViewModelInitialized;
            this.InitializeComponent();
        }

        public TraderParametersEditControlViewModel ViewModel
        {
            get { return this.viewModel; }
        }

        /// <summary>
        /// Runs once, because the view model raises OnInitialized only on the first
        /// SetupTraderParametersViewModel; later parameter updates flow through the bound model
        /// without rebuilding the pane.
        /// </summary>
        private void OnViewModelInitialized()
        {
            this.CreateTradingParametersPane();
        }

        private void CreateTradingParametersPane()
        {
            // Every editor shares this single model instance. Each lambda names the property to
            // bind, and the numeric arguments are minimum, maximum and increment.
            var tradingParametersModel = this.viewModel.TraderParameters;
            // The maxima are captured here once. For a user with the manager role they were set to
            // MaxValue in Initialize; otherwise they come from the manager's own parameters, if
            // those were found.
            var dayBp = DoubleUpDownEditor.Create(
                "Day buying power",
                tradingParametersModel,
                () => tradingParametersModel.DayBP,
                0, tradingParametersModel.DayBpMaximum, 1);
            var nightBp = DoubleUpDownEditor.Create(
                "Night buying power",
                tradingParametersModel,
                () => tradingParametersModel.NightBP,
                0, tradingParametersModel.NightBpMaximum, 1);
            var orderLimit = IntegerUpDownEditor.Create(
                "Order share limit",
                tradingParametersModel,
                () => tradingParametersModel.OrderShareLimit,
                0, (int)tradingParametersModel.OrderShareLimitMaximum, 1);
            var positionLimit = IntegerUpDownEditor.Create(
                "Position share limit",
                tradingParametersModel,
                () => tradingParametersModel.PositionShareLimit,
                0, (int)tradingParametersModel.PositionShareLimitMaximum, 1);
            // Stop loss is the only capped editor whose lower bound is double.MinValue, so
            // negative values are accepted; only its upper bound is limited.
            var stopLoss = DoubleUpDownEditor.Create(
                "Stop loss",
                tradingParametersModel,
                () => tradingParametersModel.StopLoss,
                double.MinValue, tradingParametersModel.StopLossMaximum, 1);
            var maxOpenPositions = IntegerUpDownEditor.Create(
                "Max open positions",
                tradingParametersModel,
                () => tradingParametersModel.MaxOpenPositions,
                0, tradingParametersModel.MaxOpenPositionsMaximum, 1);
            // Percent autoflat starts at 1 rather than 0 and steps by 0.1. For example, from 1 one
            // click up gives 1.1.
            var pctAutoFlat = DoubleUpDownEditor.Create(
                "Percent autoflat",
                tradingParametersModel,
                () => tradingParametersModel.PctAutoFlat,
                1, tradingParametersModel.PctAutoFlatMaximum, 0.1);

            // The editors appear in the order they are added here. Commission rate has no cap (0
            // to double.MaxValue) and is not one of the editors whose template is swapped below.
            this.TradingParametersPane
                .AddCustomEditor(dayBp)
                .AddCustomEditor(nightBp)
                .AddCustomEditor(orderLimit)
                .AddCustomEditor(positionLimit)
                .AddCustomEditor(stopLoss)
                .AddCustomEditor(maxOpenPositions)
                .AddCustomEditor(pctAutoFlat)
                .AddEnumEditor(
                    label: "Risk management style",
                    obj: tradingParametersModel,
                    propertyExpression: () => tradingParametersModel.RiskStyle)
                .AddDoubleUpDownEditor(
                    label: "Commission rate",
                    obj: tradingParametersModel,
                    propertyExpression: () => tradingParametersModel.ComissionRate,
                    minimum: 0,
                    maximum: double.MaxValue,
                    increment: 0.1);

            // Only an IsSuperManager user gets the two extra editors, for min balance threshold
            // (any double) and the blocked flag.
            if (this.viewModel.TraderParameters.IsSuperManager)
            {
                this.TradingParametersPane
                    .AddDoubleUpDownEditor(
                        label: "Min balance threshold",
                        obj: tradingParametersModel,
                        propertyExpression: () => tradingParametersModel.MinBalanceThreshold,
                        minimum: double.MinValue,
                        maximum: double.MaxValue,
                        increment: 0.1)
                    .AddBoolEditor(
                        label: "Is blocked",
                        obj: tradingParametersModel,
                        propertyExpression: () => tradingParametersModel.IsBlocked);
            }
            else
            {
                // Other users keep the capped editors but switch them to the resource templates
                // named "...WithMaxLabel". The explicit cast fails if an object of another type is
                // stored under either key.
                var integerTemplate = (ControlTemplate)this.Resources["IntegerUpDownWithMaxLabel"];
                var doubleTemplate = (ControlTemplate)this.Resources["DoubleUpDownWithMaxLabel"];

                // The integer template goes to the three IntegerUpDownEditor instances and the
                // double template to the four DoubleUpDownEditor instances; mixing them would pair
                // a template with the wrong control type.
                orderLimit.Template = integerTemplate;
                positionLimit.Template = integerTemplate;
                maxOpenPositions.Template = integerTemplate;

                dayBp.Template = doubleTemplate;
                nightBp.Template = doubleTemplate;
                stopLoss.Template = doubleTemplate;
                pctAutoFlat.Template = doubleTemplate;
            }
        }
    }
}
